namespace LorvaNo.SharedUI.Services;

/// <summary>
/// Downloads from the given URL. The file name may be left out, in which case null is passed.
/// </summary>
public interface IDownloadService
{
    // Accepts an optional filename parameter
    Task DownloadFileAsync(string url, string? fileName = null);
}
