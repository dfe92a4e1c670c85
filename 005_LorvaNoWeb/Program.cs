using LorvaNo.Application.Interfaces;
using LorvaNo.Infrastructure.Data;
using LorvaNo.Infrastructure.Repositories;
using LorvaNo.Infrastructure.Services;
using LorvaNo.SharedUI.Services;
using LorvaNo.Web.Components;
using LorvaNo.Web.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.FileProviders;

var builder = WebApplication.CreateBuilder(args);
var config = builder.Configuration;
var useSqlite = string.Equals(config["Database:Provider"], "Sqlite", StringComparison.OrdinalIgnoreCase);

builder.Services.AddDbContext<ApplicationDbContext>(options =>
{
    var connectionString = config.GetConnectionString("DefaultConnection");
    if (useSqlite) options.UseSqlite(connectionString);
    else options.UseSqlServer(connectionString);
});

// The rules accept the passwords the code itself creates: the seeder's, and the generated
// employee passwords such as "321@abcd#7".
builder.Services.AddIdentity<ApplicationUser, IdentityRole>(options =>
    {
        options.Password.RequireDigit = false;
        options.Password.RequireLowercase = false;
        options.Password.RequireUppercase = false;
        options.Password.RequireNonAlphanumeric = false;
        options.Password.RequiredLength = 4;
        options.Password.RequiredUniqueChars = 1;
    })
    .AddEntityFrameworkStores<ApplicationDbContext>()
    .AddDefaultTokenProviders();
builder.Services.ConfigureApplicationCookie(options =>
{
    options.LoginPath = "/login";
    options.AccessDeniedPath = "/login";
});

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddCascadingAuthenticationState();
builder.Services.AddHttpContextAccessor();
builder.Services.AddHttpClient();

builder.Services.AddScoped(typeof(IRepository<>), typeof(Repository<>));
builder.Services.AddScoped<IProductRepository, ProductRepository>();
builder.Services.AddScoped<IRepository<LorvaNo.Domain.Entities.Product>>(sp => sp.GetRequiredService<IProductRepository>());
builder.Services.AddScoped<IOrderRepository, OrderRepository>();
builder.Services.AddScoped<IPricingRepository, PricingRepository>();
builder.Services.AddScoped<ICoreCountRepository, CoreCountRepository>();
builder.Services.AddScoped<IVoucherRepo, VoucherRepo>();
builder.Services.AddScoped<IPaymentService, RazorpayPaymentService>();
builder.Services.AddHttpClient<IRazorpayPayoutService, RazorpayPayoutService>();
builder.Services.AddScoped<LicenseService>();

builder.Services.AddScoped<ApiAuthenticationStateProvider>();
builder.Services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<ApiAuthenticationStateProvider>());
// Pages call ApiService on the web too; it talks to this same server at the page's own address.
builder.Services.AddScoped(sp => new ApiService(
    new HttpClient { BaseAddress = new Uri(sp.GetRequiredService<NavigationManager>().BaseUri) },
    sp.GetRequiredService<ApiAuthenticationStateProvider>()));
builder.Services.AddScoped<IAuthService, ApiAuthService>();
builder.Services.AddScoped<IAppEnvironment, WebAppEnvironment>();
builder.Services.AddScoped<IDownloadService, WebDownloadService>();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    var db = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
    if (useSqlite) await db.Database.EnsureCreatedAsync();
    else await db.Database.MigrateAsync();
    await ApplicationDbSeeder.SeedAsync(
        scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>(),
        scope.ServiceProvider.GetRequiredService<RoleManager<IdentityRole>>(),
        db);
}

app.MapStaticAssets();
app.UseStaticFiles();
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")),
    RequestPath = "/lib"
});
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();

app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(LorvaNo.SharedUI.Layout.TeamLeadLayout).Assembly);

app.Run();

public partial class Program;
