using LorvaNo.Maui.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;

namespace LorvaNo.Maui;

/// <summary>
/// The app's only page: a BlazorWebView showing the router (Routes) in wwwroot/index.html's #app.
/// </summary>
public class MainPage : ContentPage
{
	public MainPage()
	{
		var blazorWebView = new BlazorWebView { HostPage = "wwwroot/index.html" };
		blazorWebView.RootComponents.Add(new RootComponent { Selector = "#app", ComponentType = typeof(Routes) });
		Content = blazorWebView;
	}
}
