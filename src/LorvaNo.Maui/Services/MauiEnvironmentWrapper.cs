/*
 * Supplies MAUI-specific environment details to the shared UI: app data storage as the web root, a
 * fixed MAUI flag, an app listing fetched through the API service, and links opened outside the
 * app.
 */
using LorvaNo.Domain;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.Maui.Services;

public class MauiEnvironmentWrapper : IAppEnvironment
{
    private readonly IServiceProvider _serviceProvider;

    public MauiEnvironmentWrapper(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public string WebRootPath => FileSystem.AppDataDirectory;
    public bool IsMaui => true;

    public async Task<List<MyAppItemDto>> GetMyAppsAsync()
    {
        // ApiService is resolved at call time instead of through the constructor.
        return await _serviceProvider.GetRequiredService<ApiService>().GetMyAppsAsync();
    }

    public async Task OpenUrlAsync(string url)
    {
        if (string.IsNullOrWhiteSpace(url) || url == "#") return;
        
        try
        {
            // Relative or malformed URLs throw here and again in the fallback, so nothing opens
            // for them.
            var uri = new Uri(url);
            await Browser.Default.OpenAsync(uri, BrowserLaunchMode.External);
        }
        catch
        {
            // Fallback to generic Launcher if Browser fails
            try
            {
                var uri = new Uri(url);
                await Launcher.Default.OpenAsync(uri);
            }
            catch 
            {
            }
        }
    }
}
