/*
 * Builds the MAUI app host. It registers the Blazor web view, authorization, fonts and one shared
 * HttpClient, then binds each application interface to an API-backed implementation, so the shared
 * UI talks to the remote Web API rather than to local data. Every registration here is a
 * singleton, so each service and the HttpClient live for the whole app session.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Logging;
using LorvaNo.Application.Interfaces;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.Maui;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
			});

		builder.Services.AddMauiBlazorWebView();
		builder.Services.AddAuthorizationCore();

		// Configure HttpClient to point to the live Web API
		var baseAddress = "https://store.example/";
		
		// A single HttpClient for the app; services that take it resolve relative request paths
		// against this base address.
		builder.Services.AddSingleton(sp => new HttpClient { BaseAddress = new Uri(baseAddress) });

		builder.Services.AddSingleton<ApiAuthenticationStateProvider>();
		// Resolves the abstract provider to the same instance, so state changes made through the
		// concrete type reach components that read authentication state.
		builder.Services.AddSingleton<AuthenticationStateProvider>(sp => sp.GetRequiredService<ApiAuthenticationStateProvider>());
		builder.Services.AddSingleton<LorvaNo.SharedUI.Services.ApiService>();

		builder.Services.AddSingleton(typeof(IRepository<>), typeof(ApiRepository<>));
		builder.Services.AddSingleton<IProductRepository, ApiProductRepository>();
		// Overrides the open generic above for Product, so both interfaces yield the one product
		// repository instance.
		builder.Services.AddSingleton<IRepository<Domain.Entities.Product>>(sp => sp.GetRequiredService<IProductRepository>());
		builder.Services.AddSingleton<IOrderRepository, ApiOrderRepository>();
		builder.Services.AddSingleton<ICoreCountRepository, ApiCoreCountRepository>();
		builder.Services.AddSingleton<IPricingRepository, ApiPricingRepository>();
		builder.Services.AddSingleton<IVoucherRepo, ApiVoucherRepo>();
		builder.Services.AddSingleton<IPaymentService, ApiPaymentService>();
		builder.Services.AddSingleton<IRazorpayPayoutService, ApiRazorpayPayoutService>();
		builder.Services.AddSingleton<IAuthService, ApiAuthService>();
		builder.Services.AddSingleton<ITeamLeadPortalService, ApiTeamLeadPortalService>();
		builder.Services.AddSingleton<IEmployeePortalService, ApiEmployeePortalService>();
		
		builder.Services.AddSingleton<IAppEnvironment, LorvaNo.Maui.Services.MauiEnvironmentWrapper>();
		builder.Services.AddSingleton<IDownloadService, LorvaNo.Maui.Services.MauiDownloadService>();

		return builder.Build();
	}
}
