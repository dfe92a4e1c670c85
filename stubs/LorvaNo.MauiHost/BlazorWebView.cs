// Stand-in of the package Microsoft.AspNetCore.Components.WebView.Maui (not served here): the types the
// app's MainPage and MauiProgram use. The host's browser page takes the web view's place.
using System.Collections.ObjectModel;

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
    public class BlazorWebView : View
    {
        public string? HostPage { get; set; }

        public ObservableCollection<RootComponent> RootComponents { get; } = new();
    }

    public class RootComponent
    {
        public string? Selector { get; set; }

        public Type? ComponentType { get; set; }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        /// <summary>
        /// The registrations made from AddMauiBlazorWebView on: the app's own services.
        /// </summary>
        public static IEnumerable<ServiceDescriptor> AppRegistrations { get; private set; } = [];

        /// <summary>
        /// The real call registers the web view's Blazor renderer (NavigationManager, IJSRuntime...); here the
        /// host registers Blazor Server's, which renders into its browser page, and this call marks where the
        /// app's own registrations begin.
        /// </summary>
        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
        {
            AppRegistrations = services.Skip(services.Count);
            return services;
        }
    }
}
