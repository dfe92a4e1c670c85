/*
 * Builds and starts the web host: the database, Identity, a combined cookie-or-bearer
 * authentication scheme, repositories and feature services. Before any request is served, it
 * creates or migrates the database schema and seeds it. Order matters: every registration comes
 * before Build, and the static files, authentication, authorization and antiforgery middleware are
 * added before the endpoint and component maps. Pages and API live in one server. The Blazor
 * pages' ApiService calls back into it carrying the user's cookie, while other callers present the
 * JWT that AccountService issues.
 */
using LorvaNo.Application.Interfaces;
using LorvaNo.Infrastructure.Data;
using LorvaNo.Infrastructure.Repositories;
using LorvaNo.Infrastructure.Services;
using LorvaNo.SharedUI.Services;
using System.Text.Json.Serialization;
using LorvaNo.Web.Components;
using LorvaNo.Web.Endpoints;
using LorvaNo.Web.Services;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.FileProviders;
using Microsoft.IdentityModel.Tokens;

var builder = WebApplication.CreateBuilder(args);
var config = builder.Configuration;
// Any other value, including a missing one, selects SQL Server; the same flag later chooses
// between EnsureCreated and Migrate.
var useSqlite = string.Equals(config["Database:Provider"], "Sqlite", StringComparison.OrdinalIgnoreCase);

builder.Services.AddDbContext<ApplicationDbContext>(options =>
{
    var connectionString = config.GetConnectionString("DefaultConnection");
    if (useSqlite) options.UseSqlite(connectionString);
    else options.UseSqlServer(connectionString);
});

// The rules accept the passwords the code itself creates: the seeder's, and the generated
// employee passwords such as "4821@qwertyui#57".
builder.Services.AddIdentity<ApplicationUser, IdentityRole>(options =>
    {
        options.Password.RequireDigit = false;
        options.Password.RequireLowercase = false;
        options.Password.RequireUppercase = false;
        options.Password.RequireNonAlphanumeric = false;
        // Together with the flags above, any password of at least four characters passes
        // Identity's validation.
        options.Password.RequiredLength = 4;
        options.Password.RequiredUniqueChars = 1;
    })
    .AddEntityFrameworkStores<ApplicationDbContext>()
    .AddDefaultTokenProviders();
builder.Services.ConfigureApplicationCookie(options =>
{
    options.LoginPath = "/login";
    options.AccessDeniedPath = "/login";
    // API callers get status codes, not the login page.
    options.Events.OnRedirectToLogin = context => ApiStatusOr(context, StatusCodes.Status401Unauthorized);
    options.Events.OnRedirectToAccessDenied = context => ApiStatusOr(context, StatusCodes.Status403Forbidden);
});
// Pages sign in with Identity's cookie; the app sends the JWT that /api/auth/login issues.
builder.Services.AddAuthentication(options =>
    {
        // All three defaults name the policy scheme, so authenticate, challenge and forbid are
        // each forwarded per request instead of being fixed to one handler.
        options.DefaultAuthenticateScheme = options.DefaultChallengeScheme = options.DefaultForbidScheme = "CookieOrBearer";
    })
    .AddPolicyScheme("CookieOrBearer", "Cookie or bearer token", options => options.ForwardDefaultSelector = context =>
        context.Request.Headers.Authorization.ToString().StartsWith("Bearer ") ? JwtBearerDefaults.AuthenticationScheme : IdentityConstants.ApplicationScheme)
    .AddJwtBearer(options => options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidIssuer = config["Jwt:Issuer"],
        ValidAudience = config["Jwt:Audience"],
        IssuerSigningKey = AccountService.SigningKey(config)
    });
// Cycles between entities, such as an Order and its Product, are written with the repeated
// reference as null instead of making serialization throw.
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles);
builder.Services.AddScoped<AccountService>();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddCascadingAuthenticationState();
builder.Services.AddHttpContextAccessor();
builder.Services.AddHttpClient();

builder.Services.AddScoped(typeof(IRepository<>), typeof(Repository<>));
builder.Services.AddScoped<IProductRepository, ProductRepository>();
// Without this line the open generic registration would give IRepository<Product> a separate
// Repository<Product>; this makes it resolve to the scoped ProductRepository instance.
builder.Services.AddScoped<IRepository<LorvaNo.Domain.Entities.Product>>(sp => sp.GetRequiredService<IProductRepository>());
builder.Services.AddScoped<IOrderRepository, OrderRepository>();
builder.Services.AddScoped<IPricingRepository, PricingRepository>();
builder.Services.AddScoped<ICoreCountRepository, CoreCountRepository>();
builder.Services.AddScoped<IVoucherRepo, VoucherRepo>();
builder.Services.AddScoped<IPaymentService, RazorpayPaymentService>();
builder.Services.AddScoped<LicenseService>();

builder.Services.AddScoped<ApiAuthenticationStateProvider>();
// Both the concrete provider and AuthenticationStateProvider resolve to one instance per scope.
builder.Services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<ApiAuthenticationStateProvider>());
// Pages call ApiService on the web too; it talks to this same server at the page's own address.
// The signed-in user's cookie goes with those calls, so the API acts for the same user.
builder.Services.AddScoped(sp =>
{
    // The client's base address is the app's own base URI, so relative API paths reach this
    // server.
    var http = new HttpClient { BaseAddress = new Uri(sp.GetRequiredService<NavigationManager>().BaseUri) };
    // When there is no current HttpContext, no Cookie header is added and the calls carry no user.
    var cookie = sp.GetRequiredService<IHttpContextAccessor>().HttpContext?.Request.Headers.Cookie.ToString();
    if (!string.IsNullOrEmpty(cookie)) http.DefaultRequestHeaders.Add("Cookie", cookie);
    return new ApiService(http, sp.GetRequiredService<ApiAuthenticationStateProvider>());
});
builder.Services.AddScoped<IAuthService, ApiAuthService>();
builder.Services.AddScoped<IAppEnvironment, WebAppEnvironment>();
builder.Services.AddScoped<IDownloadService, WebDownloadService>();
builder.Services.AddStoreServices();
builder.Services.AddAdminServices();
builder.Services.AddEmployeeServices();
builder.Services.AddTeamLeadServices();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    var db = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
    // EnsureCreated builds the schema straight from the model without migration history; the SQL
    // Server path applies migrations instead.
    if (useSqlite) await db.Database.EnsureCreatedAsync();
    else await db.Database.MigrateAsync();
    // Seeding runs on every start, after the schema exists, with scoped Identity managers from a
    // temporary scope.
    await ApplicationDbSeeder.SeedAsync(
        scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>(),
        scope.ServiceProvider.GetRequiredService<RoleManager<IdentityRole>>(),
        db);
}

app.MapStaticAssets();
app.UseStaticFiles();
// Serves files from the project's node_modules folder under the /lib path.
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")),
    RequestPath = "/lib"
});
// On this machine the Razorpay checkout script is the stand-in in stubs/ (Razorpay:CheckoutScriptUrl).
var checkoutStandIn = Path.Combine(app.Environment.ContentRootPath, "..", "..", "stubs", "razorpay-checkout");
// These extra files are served only when the folder exists two levels above the content root.
if (Directory.Exists(checkoutStandIn))
    app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.GetFullPath(checkoutStandIn)), RequestPath = "/razorpay-stub" });
// Authentication comes before authorization so the principal, cookie or bearer, is set when
// policies are checked.
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();

app.MapAccountEndpoints();
app.MapStoreEndpoints();
app.MapAdminEndpoints();
app.MapEmployeeEndpoints();
app.MapTeamLeadEndpoints();
// The extra assembly lets the router find routable components defined in the SharedUI assembly.
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(LorvaNo.SharedUI.Layout.TeamLeadLayout).Assembly);

app.Run();

// Under /api, the response only gets the status code; elsewhere it performs the redirect the
// cookie handler would have made. For example, an anonymous /api/myapps call gets 401, while an
// anonymous /admin request is sent to /login with its ReturnUrl.
static Task ApiStatusOr(Microsoft.AspNetCore.Authentication.RedirectContext<Microsoft.AspNetCore.Authentication.Cookies.CookieAuthenticationOptions> context, int status)
{
    if (context.Request.Path.StartsWithSegments("/api")) context.Response.StatusCode = status;
    else context.Response.Redirect(context.RedirectUri);
    return Task.CompletedTask;
}

public partial class Program;
