using LorvaNo.Domain;

namespace LorvaNo.SharedUI.Services;

/// <summary>
/// Platform-specific services abstraction.
/// </summary>
public interface IAppEnvironment
{
    /// <summary>
    /// Root web directory of the current platform.
    /// </summary>
    string WebRootPath { get; }

    /// <summary>
    /// Returns list of downloaded/installed apps metadata for the current platform.
    /// </summary>
    Task<List<MyAppItemDto>> GetMyAppsAsync();

    /// <summary>
    /// Gets whether the application is running inside a native MAUI context.
    /// </summary>
    bool IsMaui => false;

    /// <summary>
    /// Opens the given URL; the default implementation does nothing.
    /// </summary>
    Task OpenUrlAsync(string url) => Task.CompletedTask;
}
