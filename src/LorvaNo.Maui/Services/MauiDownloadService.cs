/*
 * Starts an Android system download of a file, typically an installer, from an absolute or
 * app-relative URL. The file name comes from the URL path or falls back to a fixed installer name.
 * The request is queued on the main thread with a completion notification and a toast. If building
 * or queuing it throws, the URL opens in the external browser instead. Any failure outside that
 * inner handler is swallowed, so the caller never receives an exception.
 */
using LorvaNo.SharedUI.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace LorvaNo.Maui.Services;

public class MauiDownloadService : IDownloadService
{
    private readonly HttpClient _httpClient;
    private readonly Microsoft.JSInterop.IJSRuntime _jsRuntime;

    public MauiDownloadService(HttpClient httpClient, Microsoft.JSInterop.IJSRuntime jsRuntime)
    {
        _httpClient = httpClient;
        _jsRuntime = jsRuntime;
    }

    public async Task DownloadFileAsync(string url, string fileName = null)
    {
        // An empty value or a bare placeholder link means there is nothing to fetch.
        if (string.IsNullOrWhiteSpace(url) || url == "#")
            return;

        try 
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                // A path ending in /files/tool.apk gives tool.apk. A relative URL makes the Uri
                // constructor throw, so the file takes the default name.
                try { fileName = System.IO.Path.GetFileName(new Uri(url).AbsolutePath); }
                catch { fileName = "LantezaExp.apk"; }
            }
            
            // Only use default if it's empty, ends with slash, or has no extension
            if (string.IsNullOrWhiteSpace(fileName) || fileName.EndsWith("/") || !fileName.Contains("."))
                fileName = "LantezaExp.apk";

            string fullUrl = url;
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var baseUri = _httpClient.BaseAddress ?? new Uri("https://store.example/");
                // Relative paths are combined with the client's base address, so files/tool.apk
                // becomes that host's /files/tool.apk.
                fullUrl = new Uri(baseUri, url).ToString();
            }

            // DownloadManager and Toast calls are marshalled to the UI thread, where the toast
            // must be shown.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try 
                {
                    var request = new Android.App.DownloadManager.Request(Android.Net.Uri.Parse(fullUrl));
                    request.SetTitle(fileName);
                    request.SetDescription("Downloading application installer...");
                    request.SetNotificationVisibility(Android.App.DownloadVisibility.VisibleNotifyCompleted);
                    request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, fileName);
                    
                    // Allow metered connections and roaming for better download consistency
                    request.SetAllowedOverMetered(true);
                    request.SetAllowedOverRoaming(true);
                    
                    var downloadManager = (Android.App.DownloadManager?)Android.App.Application.Context.GetSystemService(Android.Content.Context.DownloadService);
                    downloadManager?.Enqueue(request);
                    
                    var toast = Android.Widget.Toast.MakeText(Android.App.Application.Context, "Downloading " + fileName + "... Check notifications.", Android.Widget.ToastLength.Long);
                    toast?.Show();
                }
                catch (Exception)
                {
                    await Browser.Default.OpenAsync(new Uri(fullUrl), BrowserLaunchMode.External);
                }
            });
        }
        catch (Exception)
        {
        }
    }
}
