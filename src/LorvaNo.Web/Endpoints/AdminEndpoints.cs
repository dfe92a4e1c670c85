using System.Security.Claims;
using System.Text.Json;
using System.Text.Json.Nodes;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;
using LorvaNo.Infrastructure.Data;
using LorvaNo.Infrastructure.Services;
using LorvaNo.Web.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using RazorpayX.StandIn;

namespace LorvaNo.Web.Endpoints;

/// <summary>
/// The app's side of the admin pages (and of the other pages that read or write through
/// IRepository&lt;T&gt;): each endpoint is a thin call into the class the web pages use.
/// </summary>
public static class AdminEndpoints
{
    private const string Admin = "Admin";
    private const string TeamLeadOrAdmin = "TeamLead,Admin";
    private const string Anyone = "";

    public static void AddAdminServices(this IServiceCollection services)
    {
        // RazorpayPayoutService keeps its absolute api.razorpay.com addresses; Razorpay:ApiBaseUrl
        // (when set) sends them to the payout stand-in on this machine instead.
        services.AddTransient<RazorpayApiBaseHandler>();
        services.AddHttpClient<IRazorpayPayoutService, RazorpayPayoutService>().AddHttpMessageHandler<RazorpayApiBaseHandler>();
    }

    public static void MapAdminEndpoints(this IEndpointRouteBuilder app)
    {
        var config = app.ServiceProvider.GetRequiredService<IConfiguration>();
        if (config.GetValue<bool>("Razorpay:PayoutStandIn"))
            app.MapRazorpayXStandIn(config);

        // ApiRepository<T>: api/data/{entity type}. Reads and writes are limited to the roles of
        // the pages that inject IRepository<T> for that type; Anyone means no sign-in.
        var data = app.MapGroup("/api/data");
        MapData<Product>(data, read: Anyone, write: Admin);
        MapData<Order>(data, read: Admin, write: Admin);
        MapData<Career>(data, read: Admin, write: Admin, add: Anyone, accept: ApplicationOnly);
        MapData<State>(data, read: Anyone, write: Admin);
        MapData<District>(data, read: Anyone, write: Admin);
        MapData<AssemblyConstituency>(data, read: Anyone, write: Admin, update: TeamLeadOrAdmin);
        MapData<TeamLeaderConstituency>(data, read: Admin, write: Admin);
        MapData<Unipos>(data, read: Admin, write: Admin);
        MapData<LedgerLog>(data, read: Admin, write: Admin);
        MapData<PricingPlan>(data, read: Admin, write: Admin);

        // Users are only read through the repository (ProductOrders); their secrets stay here.
        data.MapGet("/ApplicationUser", async (IRepository<ApplicationUser> repo) =>
            (await repo.GetAllAsync()).Select(WithoutSecrets).ToList()).RequireRoles(Admin);
        data.MapGet("/ApplicationUser/{id}", async (string id, UserManager<ApplicationUser> users) =>
            await users.FindByIdAsync(id) is { } user ? Results.Ok(WithoutSecrets(user)) : Results.NotFound()).RequireRoles(Admin);

        // ApiOrderRepository
        var orders = app.MapGroup("/api/orders");
        orders.MapGet("/by-user/{userId}", async (string userId, ClaimsPrincipal user, IOrderRepository repo) =>
            userId == user.FindFirstValue(ClaimTypes.NameIdentifier) || user.IsInRole(Admin)
                ? Results.Ok(await repo.GetOrdersByUserIdAsync(userId))
                : Results.Forbid()).RequireAuthorization();
        orders.MapGet("/{id:int}/details", async (int id, IOrderRepository repo) =>
            await repo.GetOrderWithDetailsAsync(id) is { } order ? Results.Ok(order) : Results.NotFound()).RequireRoles(Admin);
        orders.MapPut("/{id:int}/status/{status}", (int id, OrderStatus status, IOrderRepository repo) =>
            repo.UpdateOrderStatusAsync(id, status)).RequireRoles(Admin);
        orders.MapGet("/recent/{count:int}", (int count, IOrderRepository repo) => repo.GetRecentOrdersAsync(count)).RequireRoles(Admin);

        // ApiPricingRepository (plain plan reads and writes go through api/data/PricingPlan)
        var pricing = app.MapGroup("/api/pricing").RequireRoles(Admin);
        pricing.MapGet("", (IPricingRepository repo) => repo.GetPlansWithFeaturesAsync());
        pricing.MapGet("/{id:int}", async (int id, IPricingRepository repo) =>
            await repo.GetPlanWithFeaturesAsync(id) is { } plan ? Results.Ok(plan) : Results.NotFound());
        pricing.MapPost("/features", (PricingFeature feature, IPricingRepository repo) => repo.AddFeatureAsync(feature));
        pricing.MapDelete("/features/{id:int}", async (int id, IRepository<PricingFeature> features, IPricingRepository repo) =>
        {
            if (await features.GetByIdAsync(id) is not { } feature) return Results.NotFound();
            await repo.DeleteFeatureAsync(feature);
            return Results.Ok();
        });

        // ApiCoreCountRepository (the admin core count page)
        var coreCount = app.MapGroup("/api/corecount").RequireRoles(Admin);
        coreCount.MapGet("", (ICoreCountRepository repo) => repo.GetOrCreateCoreCountAsync());
        coreCount.MapPut("", (CoreCount count, ICoreCountRepository repo) => repo.UpdateCoreCountAsync(count));

        // ApiPaymentService: the checkout's fallback order and a signature check, for any signed-in
        // user. Its payout member has no caller and RazorpayPaymentService's payout opens its own
        // client to api.razorpay.com, so it is not mapped; payouts go through api/payouts.
        var payments = app.MapGroup("/api/payments").RequireAuthorization();
        payments.MapPost("/order", async (PaymentOrderRequest request, IPaymentService service) =>
            Results.Json(await service.CreateOrderAsync(request.Amount, request.Receipt)));
        payments.MapPost("/verify-signature", (SignatureRequest request, IPaymentService service) =>
            service.VerifyPaymentSignature(request.OrderId, request.PaymentId, request.Signature));

        // ApiRazorpayPayoutService (EmployeeCommission's payouts); the ids go back as JSON strings.
        var payouts = app.MapGroup("/api/payouts").RequireRoles(Admin);
        payouts.MapPost("/contact", async (Career employee, IRazorpayPayoutService service) =>
            Results.Json(await service.CreateContactAsync(employee)));
        payouts.MapPost("/fund-account/{contactId}", async (string contactId, Career employee, IRazorpayPayoutService service) =>
            Results.Json(await service.EnsureFundAccountAsync(employee, contactId)));
        payouts.MapPost("/payout/{referenceId}", async (string referenceId, decimal amount, Career employee, IRazorpayPayoutService service) =>
            Results.Json(await service.ProcessPayoutAsync(employee, amount, referenceId)));

        // ApiService.UploadProductFileAsync (AddProduct / EditProduct in the app); the pages' own
        // limit is 500 MB for an installer.
        app.MapPost("/api/products/upload", async (IFormFile file, IWebHostEnvironment environment) =>
            {
                var name = $"{Guid.NewGuid()}{Path.GetExtension(file.FileName)}";
                var folder = Path.Combine(environment.WebRootPath, "Uploads");
                Directory.CreateDirectory(folder);
                await using (var stream = File.Create(Path.Combine(folder, name)))
                    await file.CopyToAsync(stream);
                return new UploadFileResult($"/Uploads/{name}", "File uploaded.");
            })
            .RequireRoles(Admin).DisableAntiforgery()
            .WithMetadata(new RequestSizeLimitAttribute(500L * 1024 * 1024))
            .WithFormOptions(multipartBodyLengthLimit: 500L * 1024 * 1024);
    }

    private static void MapData<T>(RouteGroupBuilder data, string read, string write, string? add = null, string? update = null,
        Func<T, T>? accept = null) where T : class
    {
        var path = "/" + typeof(T).Name;
        data.MapGet(path, (IRepository<T> repo) => repo.GetAllAsync()).RequireRoles(read);
        data.MapGet(path + "/{id:int}", async (int id, IRepository<T> repo) =>
            await repo.GetByIdAsync(id) is { } entity ? Results.Ok(entity) : Results.NotFound()).RequireRoles(read);
        data.MapPost(path, (T entity, IRepository<T> repo) => repo.AddAsync(accept == null ? entity : accept(entity))).RequireRoles(add ?? write);
        data.MapPut(path, (T entity, IRepository<T> repo) => repo.UpdateAsync(entity)).RequireRoles(update ?? write);
        data.MapDelete(path + "/{id:int}", async (int id, IRepository<T> repo) =>
        {
            if (await repo.GetByIdAsync(id) is not { } entity) return Results.NotFound();
            await repo.DeleteAsync(entity);
            return Results.Ok();
        }).RequireRoles(write);
    }

    private static TBuilder RequireRoles<TBuilder>(this TBuilder builder, string roles) where TBuilder : IEndpointConventionBuilder =>
        roles == Anyone ? builder : builder.RequireAuthorization(new AuthorizeAttribute { Roles = roles });

    /// <summary>
    /// The public careers form adds an application: only what that form fills is taken, so no one
    /// adds an active career, a discount code or coins this way.
    /// </summary>
    private static Career ApplicationOnly(Career form) => new()
    {
        Name = form.Name, Email = form.Email, PhoneNo = form.PhoneNo, DateOfBirth = form.DateOfBirth, Gender = form.Gender,
        AppliedFor = form.AppliedFor, EducationalQualification = form.EducationalQualification,
        ProfossionalQualification = form.ProfossionalQualification, Experience = form.Experience, Address = form.Address,
        Message = form.Message, StateId = form.StateId, DistrictId = form.DistrictId, AssemblyConstituencyId = form.AssemblyConstituencyId
    };

    private static JsonObject WithoutSecrets(ApplicationUser user)
    {
        var json = JsonSerializer.SerializeToNode(user, JsonSerializerOptions.Web)!.AsObject();
        foreach (var secret in new[] { nameof(user.PasswordHash), nameof(user.SecurityStamp), nameof(user.PWord) })
            json.Remove(JsonNamingPolicy.CamelCase.ConvertName(secret));
        return json;
    }

    private record PaymentOrderRequest(decimal Amount, string Receipt);
    private record SignatureRequest(string OrderId, string PaymentId, string Signature);
}
