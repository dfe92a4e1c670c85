/*
 * Test host that boots the real Program against a SQLite file unique to each factory instance, and
 * deletes that file on disposal. InScopeAsync gives tests a disposable DI scope for database and
 * identity work. The extensions hold the seeded account credentials and build three kinds of
 * client: a bUnit context backed by the server's services, a cookie client signed in through the
 * login form, and a bearer client using the JWT login API.
 */
using System.Net.Http.Json;
using Bunit;
using LorvaNo.Infrastructure.Data;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace LorvaNo.Tests;

/// <summary>
/// The web server as Program builds it, on a fresh SQLite file of its own.
/// </summary>
public class WebFactory : WebApplicationFactory<Program>
{
    /// <summary>
    /// A new GUID per instance keeps parallel test classes from sharing a database.
    /// </summary>
    public string DatabasePath { get; } = Path.Combine(Path.GetTempPath(), $"lorvano-test-{Guid.NewGuid():N}.db");

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseEnvironment("Development");
        // This overrides the configured connection string, so Program's own setup opens the
        // temporary file.
        builder.UseSetting("ConnectionStrings:DefaultConnection", $"Data Source={DatabasePath}");
    }

    /// <summary>
    /// The scope is disposed only after the action's task completes, so scoped services such as the
    /// DbContext stay valid for the whole action.
    /// </summary>
    public async Task<T> InScopeAsync<T>(Func<IServiceProvider, Task<T>> action)
    {
        using var scope = Services.CreateScope();
        return await action(scope.ServiceProvider);
    }

    /// <summary>
    /// The non-generic overload wraps the action and returns a dummy true, reusing the scoped
    /// version.
    /// </summary>
    public Task InScopeAsync(Func<IServiceProvider, Task> action) =>
        InScopeAsync<bool>(async sp => { await action(sp); return true; });

    public ApplicationDbContext Db(IServiceProvider sp) => sp.GetRequiredService<ApplicationDbContext>();

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Pooled SQLite connections keep the file open. Clearing the pools first lets File.Delete
        // remove it.
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        File.Delete(DatabasePath);
    }
}

public static class WebFactoryExtensions
{
    public const string AdminEmail = "admin@lorvano.example", AdminPassword = "<ADMIN_PASSWORD>";
    public const string EmployeeEmail = "employee@lorvano.example", EmployeePassword = "<EMPLOYEE_PASSWORD>";
    public const string TeamLeadEmail = "teamlead@lorvano.example", TeamLeadPassword = "<TEAMLEAD_PASSWORD>";

    /// <summary>
    /// bUnit over a scope of the web server's own service registrations.
    /// </summary>
    public static BunitContext Pages(IServiceProvider services)
    {
        // DefaultWaitTimeout is static, so this setting applies to every bUnit context in the
        // process.
        BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(20);
        var context = new BunitContext();
        // Loose mode lets unplanned JS calls return defaults instead of failing the render.
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        // Services not registered in bUnit are resolved from the given server scope.
        context.Services.AddFallbackServiceProvider(services);
        return context;
    }

    /// <summary>
    /// A browser-like client (cookies, no automatic redirects) signed in through the login form.
    /// </summary>
    public static async Task<HttpClient> SignedInClientAsync(this WebFactory factory, string email, string password)
    {
        // With redirects off, the login response's Location header can be inspected directly.
        var client = factory.CreateClient(new Microsoft.AspNetCore.Mvc.Testing.WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        var response = await client.PostAsync("/api/account/login", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["email"] = email, ["password"] = password, ["returnUrl"] = "/"
        }));
        // A failed login redirects with "error=true" in the URL. An absent Location counts as
        // success.
        Assert.DoesNotContain("error=true", response.Headers.Location?.ToString() ?? "");
        return client;
    }

    /// <summary>
    /// A client that sends the JWT the app's login API returns.
    /// </summary>
    public static async Task<HttpClient> BearerClientAsync(this WebFactory factory, string email, string password)
    {
        var client = factory.CreateClient();
        var response = await client.PostAsJsonAsync("/api/auth/login", new LorvaNo.Domain.LoginModel { Email = email, Password = password });
        var auth = await response.Content.ReadFromJsonAsync<LorvaNo.Domain.AuthResponse>();
        // On failure, the API's message becomes the assertion text.
        Assert.True(auth!.Succeeded, auth.Message);
        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", auth.Token);
        return client;
    }
}
