/*
 * Maps the store's checkout, purchased-apps and download routes onto CheckoutService and the
 * repositories, and registers what those routes need. AddStoreServices has to run while services
 * are registered so that MapStoreEndpoints can resolve CheckoutService for each request. Routes
 * that act for the signed-in account go through ForUser. ForUser turns the request principal into
 * an ApplicationUser and then returns either 200 with the service result or 401. The download
 * route turns a product's FileUrl into one of three results: a redirect to an absolute http(s)
 * address, a file under the web root, or 404.
 */
using System.Security.Claims;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain;
using LorvaNo.Infrastructure.Data;
using LorvaNo.Web.Services;
using Microsoft.AspNetCore.StaticFiles;

namespace LorvaNo.Web.Endpoints;

public static class StoreEndpoints
{
    public record RazorpayOrderRequest(int ProductId, decimal Amount, string? PlanType);

    public static void AddStoreServices(this IServiceCollection services)
    {
        services.AddScoped<CheckoutService>();
        // Uploaded Android installers (.apk) are served as files too.
        services.Configure<StaticFileOptions>(options =>
        {
            // This starts from the provider's built-in extension table and adds one entry, so
            // every other type keeps its default. The static file middleware does not serve
            // extensions it cannot map, so without this entry .apk files would not be served.
            var types = new FileExtensionContentTypeProvider();
            types.Mappings[".apk"] = "application/vnd.android.package-archive";
            options.ContentTypeProvider = types;
        });
    }

    public static void MapStoreEndpoints(this IEndpointRouteBuilder app)
    {
        var checkout = app.MapGroup("/api/checkout");

        // Anonymous; the reply is 200 with the product DTO, or 404 when no product has that id.
        checkout.MapGet("/product/{id:int}", async (int id, CheckoutService store) =>
            await store.GetProductAsync(id) is { } product ? Results.Ok(product) : Results.NotFound());

        // The checkout info is built only from the current user's account and career.
        checkout.MapGet("/info/{productId:int}", (int productId, HttpContext http, CheckoutService store, AccountService accounts) =>
            ForUser(http, accounts, user => store.GetInfoAsync(user))).RequireAuthorization();

        // A missing code becomes an empty string, which FindCodeAsync treats as no code, so the
        // reply is the invalid-code response.
        checkout.MapPost("/validate-discount", (ValidateDiscountRequest request, CheckoutService store) =>
            store.ValidateDiscountAsync(request.Code ?? "", request.ProductId));

        checkout.MapPost("/full-coin", (FullCoinPaymentRequest request, HttpContext http, CheckoutService store, AccountService accounts) =>
            ForUser(http, accounts, user => store.PayWithCoinsAsync(user, request))).RequireAuthorization();

        checkout.MapGet("/razorpay-config", (CheckoutService store) => store.RazorpayConfig());

        // This calls the service directly, without resolving an ApplicationUser, so any authorized
        // principal reaches it.
        checkout.MapPost("/razorpay-order", (RazorpayOrderRequest request, CheckoutService store) =>
            store.CreateRazorpayOrderAsync(request.ProductId, request.Amount)).RequireAuthorization();

        checkout.MapPost("/verify", (VerifyPaymentRequest request, HttpContext http, CheckoutService store, AccountService accounts) =>
            ForUser(http, accounts, user => store.VerifyAsync(user, request))).RequireAuthorization();

        checkout.MapPost("/session", (CreateCheckoutSessionRequest request, HttpContext http, CheckoutService store, AccountService accounts) =>
            ForUser(http, accounts, user => store.CreateSessionAsync(user, request, $"{http.Request.Scheme}://{http.Request.Host}{http.Request.PathBase}")))
            .RequireAuthorization();

        // Anonymous; an id without the session prefix is reported as NotFound.
        checkout.MapGet("/session/{sessionId}", (string sessionId, CheckoutService store) => store.GetSessionStatusAsync(sessionId));

        // The route requires authorization, and the handler reads the NameIdentifier claim from
        // that principal to list the caller's apps.
        app.MapGet("/api/myapps", (ClaimsPrincipal user, IOrderRepository orders) =>
            WebAppEnvironment.GetMyAppsAsync(orders, user.FindFirstValue(ClaimTypes.NameIdentifier)!)).RequireAuthorization();

        app.MapGet("/api/download/{id:int}", async (int id, IProductRepository products, IWebHostEnvironment env) =>
        {
            // The query string is dropped before any check, so "/files/app.apk?v=2" becomes
            // "/files/app.apk".
            var url = (await products.GetByIdAsync(id))?.FileUrl?.Split('?')[0];
            // A FileUrl of "#" counts as no file.
            if (string.IsNullOrWhiteSpace(url) || url == "#") return Results.NotFound();
            // Any absolute URL whose scheme starts with "http" (http or https) gets a redirect
            // instead of a served file.
            if (Uri.TryCreate(url, UriKind.Absolute, out var absolute) && absolute.Scheme.StartsWith("http")) return Results.Redirect(url);
            var root = Path.GetFullPath(env.WebRootPath);
            // Leading slashes are trimmed so that Path.Combine treats the value as relative to the
            // web root and does not replace the root.
            var path = Path.GetFullPath(Path.Combine(root, url.TrimStart('/', '\\')));
            // The resolved path must lie strictly inside the root. A value whose "../" segments
            // resolve outside it fails this prefix test and gets 404, and so does a missing file.
            if (!path.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(path)) return Results.NotFound();
            return Results.File(path, "application/octet-stream", Path.GetFileName(path));
        });
    }

    /// <summary>
    /// Runs the action only for a resolved account. A principal that maps to no user gets 401;
    /// otherwise the action's result is wrapped in 200.
    /// </summary>
    private static async Task<IResult> ForUser<T>(HttpContext http, AccountService accounts, Func<ApplicationUser, Task<T>> action)
    {
        var user = await accounts.CurrentUserAsync(http.User);
        return user == null ? Results.Unauthorized() : Results.Ok(await action(user));
    }
}
