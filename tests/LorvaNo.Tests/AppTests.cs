/*
 * Checks that the app's services are composed correctly and that its API sign-in path works
 * against an in-process web server. The first test builds the MAUI host's service container on a
 * web application builder. It then uses reflection to collect every component's [Inject]
 * properties, including those declared on base types, and resolves each one in a single scope; the
 * only gaps allowed are UserManager on three pages. The second test drives ApiService with a fresh
 * ApiAuthenticationStateProvider and checks three things: a wrong password leaves the user
 * anonymous, the right one sets the name and role, and LogoutAsync drops the token so a later
 * authenticated call fails.
 */
using System.Reflection;
using LorvaNo.Infrastructure.Data;
using LorvaNo.SharedUI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using static LorvaNo.Tests.WebFactoryExtensions;

namespace LorvaNo.Tests;

/// <summary>
/// ApiAuthenticationStateProvider keeps the app's token in the device's preferences (the MAUI host stand-in), which the
/// in-process web server would also read for anonymous requests; this collection runs alone, and a test that signs in
/// signs out at its end.
/// </summary>
[CollectionDefinition(nameof(AppTests), DisableParallelization = true)]
public class AppTestsCollection;

[Collection(nameof(AppTests))]
public class AppTests(WebFactory factory) : IClassFixture<WebFactory>
{
    [Fact]
    public void The_apps_services_give_every_page_what_it_injects_but_UserManager()
    {
        // MauiProgram.CreateMauiApp's registrations, with the web view's renderer as the MAUI host stand-in gives it.
        var (app, _) = LorvaNo.MauiHost.MauiHost.Compose(WebApplication.CreateBuilder(["--App:ApiBaseAddress=http://127.0.0.1:9/"]));
        // One scope serves every lookup, so scoped services resolve as a page would get them
        // within a single circuit.
        using var scope = app.Services.CreateScope();
        // Routes comes from the MAUI assembly, so it is appended to the SharedUI types. Abstract
        // component types are dropped because they are never rendered.
        var components = typeof(LorvaNo.SharedUI.Layout.TeamLeadLayout).Assembly.GetTypes()
            .Append(typeof(LorvaNo.Maui.Components.Routes))
            .Where(t => typeof(IComponent).IsAssignableFrom(t) && !t.IsAbstract);
        var missing = new List<(string Component, Type Service)>();
        // The loop walks up through each base type with DeclaredOnly. Each [Inject] property,
        // including a private one on a base class, is therefore seen once and recorded under the
        // concrete component's name.
        foreach (var component in components)
            for (var t = component; t != null; t = t.BaseType)
                foreach (var property in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                             .Where(p => p.IsDefined(typeof(InjectAttribute))))
                    if (scope.ServiceProvider.GetService(property.PropertyType) == null)
                        missing.Add((component.Name, property.PropertyType));

        // Any unresolved service other than UserManager<ApplicationUser> fails the test here.
        Assert.All(missing, m => Assert.Equal(typeof(UserManager<ApplicationUser>), m.Service));
        // Order() sorts the names so the check doesn't depend on reflection's type order. A page
        // that injected UserManager through two properties would appear twice and fail this.
        Assert.Equal(new[] { "EditCareer", "TeamLeaderConstituencies", "TeamLeaders" }, missing.Select(m => m.Component).Order());
        Assert.True(scope.ServiceProvider.GetRequiredService<IAppEnvironment>().IsMaui);
        Assert.IsType<ApiAuthenticationStateProvider>(scope.ServiceProvider.GetRequiredService<AuthenticationStateProvider>());
    }

    [Fact]
    public async Task ApiService_signs_in_with_the_token_keeps_it_for_later_calls_and_signs_out()
    {
        var auth = new ApiAuthenticationStateProvider();
        var api = new ApiService(factory.CreateClient(), auth);
        // The finally block runs LogoutAsync even when an assertion fails, so the token kept in
        // the shared preferences doesn't outlive this test.
        try
        {
            Assert.False((await api.LoginAsync(EmployeeEmail, "wrong"))!.Succeeded);
            Assert.False((await auth.GetAuthenticationStateAsync()).User.Identity!.IsAuthenticated);

            var response = await api.LoginAsync(EmployeeEmail, EmployeePassword);
            Assert.Equal("Employee", response!.Role);
            var user = (await auth.GetAuthenticationStateAsync()).User;
            Assert.Equal(EmployeeEmail, user.Identity!.Name);
            Assert.True(user.IsInRole("Employee"));
            // While signed in, the server-side logout call carries the bearer token and succeeds.
            Assert.True(await api.SendForSuccessAsync(HttpMethod.Post, "api/auth/logout"));
        }
        finally
        {
            await api.LogoutAsync();
        }
        // After LogoutAsync the provider reports anonymous, and the same logout call now fails
        // because no token is sent.
        Assert.False((await auth.GetAuthenticationStateAsync()).User.Identity!.IsAuthenticated);
        Assert.False(await api.SendForSuccessAsync(HttpMethod.Post, "api/auth/logout"));
    }
}
