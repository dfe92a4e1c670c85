// Stand-in of the MAUI host: it starts the app as MauiApplication does (MauiProgram.CreateMauiApp, then the
// App's window), serves the app's registrations to Blazor Server, and shows the main page's BlazorWebView
// (its host page and root components) in a browser page.
using LorvaNo.Maui;
using Microsoft.AspNetCore.Components.Server;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.FileProviders;

namespace LorvaNo.MauiHost;

public static class MauiHost
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var config = builder.Configuration;
        var appFolder = Path.GetFullPath(Path.Combine(builder.Environment.ContentRootPath, config["App:Folder"]!));
        var deviceFolder = Path.GetFullPath(Path.Combine(builder.Environment.ContentRootPath, config["Device:Folder"]!));
        DeviceStandIns.Install(deviceFolder, appFolder);

        var (app, webView) = Compose(builder);

        var hostPage = Path.Combine(appFolder, webView.HostPage!);
        var webRoot = new PhysicalFileProvider(Path.GetDirectoryName(hostPage)!);
        app.MapStaticAssets();
        app.UseStaticFiles(new StaticFileOptions { FileProvider = webRoot });
        // What the app's build links into its wwwroot (LorvaNo.Maui.csproj).
        app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(appFolder, "node_modules/bootstrap/dist")), RequestPath = "/lib/bootstrap/dist" });
        app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(appFolder, "node_modules/bootstrap-icons/font")), RequestPath = "/lib/bootstrap-icons/font" });
        app.MapGet("/app.css", () => Results.File(Path.GetFullPath(Path.Combine(appFolder, "../LorvaNo.Web/wwwroot/app.css")), "text/css"));
        app.MapGet("/_framework/blazor.webview.js", () => Results.File(Path.Combine(app.Environment.ContentRootPath, "blazor.webview.js"), "text/javascript"));
        app.MapGet("/_webview/root-components", () => webView.RootComponents.Select(root => new { selector = root.Selector }));
        app.MapBlazorHub();
        app.MapFallbackToFile(Path.GetFileName(hostPage), new StaticFileOptions { FileProvider = webRoot });
        app.Run();
    }

    /// <summary>
    /// The app's registrations (MauiProgram.CreateMauiApp) with Blazor Server as the web view's renderer, and
    /// the main page's BlazorWebView from the App's window.
    /// </summary>
    public static (WebApplication App, BlazorWebView WebView) Compose(WebApplicationBuilder builder)
    {
        var mauiApp = MauiProgram.CreateMauiApp();
        var page = (ContentPage)((IApplication)mauiApp.Services.GetRequiredService<IApplication>()).CreateWindow(null!).Content!;
        var webView = (BlazorWebView)page.Content;

        // The host keeps its own logging and options; Blazor Server, added after, keeps the app's AuthenticationStateProvider.
        foreach (var registration in BlazorWebViewServiceCollectionExtensions.AppRegistrations)
            builder.Services.TryAdd(registration);
        builder.Services.AddServerSideBlazor();
        builder.Services.Configure<CircuitOptions>(options =>
        {
            foreach (var root in webView.RootComponents)
                options.RootComponents.RegisterForJavaScript(root.ComponentType!, root.Selector!);
        });
        // As in MauiAppBuilder's container, singletons may take scoped services (MauiDownloadService takes IJSRuntime).
        builder.Host.UseDefaultServiceProvider(options => options.ValidateScopes = false);

        var app = builder.Build();
        // The app's HttpClient calls the web server named by the setting, not the maker's address.
        app.Services.GetRequiredService<HttpClient>().BaseAddress = new Uri(builder.Configuration["App:ApiBaseAddress"]!);
        return (app, webView);
    }
}
