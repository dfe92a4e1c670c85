/*
 * Exercises sign-in on WebFactory's hosted web server in two ways. Form posts to /api/account set
 * a cookie session and answer with redirects. JSON calls to /api/auth return an AuthResponse
 * carrying a JWT. Seeded admin, employee and team-lead logins come from WebFactoryExtensions'
 * constants, and new customers use fresh emails because every test in the class shares one
 * WebFactory instance.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Json;
using LorvaNo.Domain;
using Microsoft.AspNetCore.Mvc.Testing;
using static LorvaNo.Tests.WebFactoryExtensions;

namespace LorvaNo.Tests;

public class AccountTests(WebFactory factory) : IClassFixture<WebFactory>
{
    /// <summary>
    /// Redirects are not followed, so each test reads the redirect status and Location header
    /// itself; the client still keeps cookies by default, which carries the sign-in from the login
    /// post to the later page requests.
    /// </summary>
    private HttpClient Browser() => factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    /// <summary>
    /// A repeated key makes ToDictionary throw, and calling it with no pairs gives the empty form
    /// that the logout post sends.
    /// </summary>
    private static FormUrlEncodedContent Form(params (string Key, string Value)[] fields) =>
        new(fields.ToDictionary(f => f.Key, f => f.Value));

    [Theory]
    [InlineData(AdminEmail, AdminPassword, "/admin", "Total Products")]
    [InlineData(EmployeeEmail, EmployeePassword, "/employee/dashboard", "Employee Dashboard")]
    [InlineData(TeamLeadEmail, TeamLeadPassword, "/teamlead/dashboard", "Team Leader Dashboard")]
    public async Task Seeded_users_sign_in_and_land_on_their_portal(string email, string password, string landing, string pageText)
    {
        var client = Browser();
        var response = await client.PostAsync("/api/account/login", Form(("email", email), ("password", password), ("returnUrl", "/")));
        // The returnUrl of "/" does not decide the target here: each seeded role is sent to its
        // own portal path.
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal(landing, response.Headers.Location!.OriginalString);

        // The portal page renders through the web server's own registrations for that user.
        var page = await client.GetAsync(landing);
        Assert.Equal(HttpStatusCode.OK, page.StatusCode);
        Assert.Contains(pageText, await page.Content.ReadAsStringAsync());

        var signOut = await client.PostAsync("/api/account/logout", Form());
        Assert.Equal("/", signOut.Headers.Location!.OriginalString);
        // After sign-out the same client, cookies and all, is redirected away from the portal
        // instead of being served it.
        Assert.Equal(HttpStatusCode.Redirect, (await client.GetAsync(landing)).StatusCode);
    }

    [Theory]
    [InlineData("wrong-password")]
    [InlineData("")]
    public async Task A_wrong_or_empty_password_goes_back_to_login_with_an_error(string password)
    {
        // No returnUrl is sent, and an empty password is refused the same way as a wrong one.
        var response = await Browser().PostAsync("/api/account/login", Form(("email", AdminEmail), ("password", password)));
        Assert.StartsWith("/login?error=true&message=", response.Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task A_new_customer_registers_then_signs_in_and_a_taken_email_is_refused()
    {
        // The same fields are posted twice, so the second registration meets an email that is
        // already taken.
        var fields = new[] { ("name", "Asha Customer"), ("email", "asha@shop.example"), ("phoneNumber", "9000000001"),
            ("customerType", "Shop"), ("password", "asha-pass"), ("referralCode", "") };
        var registered = await Browser().PostAsync("/api/account/register", Form(fields));
        Assert.Equal("/", registered.Headers.Location!.OriginalString);

        var again = await Browser().PostAsync("/api/account/register", Form(fields));
        Assert.StartsWith("/register?error=true&message=", again.Headers.Location!.OriginalString);

        // A new customer lands on "/", unlike the seeded staff roles, whose logins go to their
        // portals.
        var login = await Browser().PostAsync("/api/account/login", Form(("email", "asha@shop.example"), ("password", "asha-pass")));
        Assert.Equal("/", login.Headers.Location!.OriginalString);

        // The JSON register endpoint is separate from the form one and answers with the assigned
        // role instead of a redirect.
        var api = await factory.CreateClient().PostAsJsonAsync("/api/auth/register", new RegisterModel("Ravi", "ravi@shop.example", "9000000002", "ravi-pass", null, "Individual"));
        var auth = await api.Content.ReadFromJsonAsync<AuthResponse>();
        Assert.True(auth!.Succeeded);
        Assert.Equal("Customer", auth.Role);
    }

    [Fact]
    public async Task The_api_token_carries_the_user_and_roles_and_is_required_on_authorized_paths()
    {
        var response = await factory.CreateClient().PostAsJsonAsync("/api/auth/login", new LoginModel { Email = TeamLeadEmail, Password = TeamLeadPassword });
        var auth = await response.Content.ReadFromJsonAsync<AuthResponse>();
        Assert.Equal("TeamLead", auth!.Role);
        // ReadJwtToken only decodes the token without checking its signature, so these asserts
        // cover its claims and expiry, while the bearer logout below shows the server accepts it.
        var jwt = new JwtSecurityTokenHandler().ReadJwtToken(auth.Token);
        Assert.Contains(jwt.Claims, c => c.Type == "role" && c.Value == "TeamLead");
        Assert.Contains(jwt.Claims, c => c.Type == "email" && c.Value == TeamLeadEmail);
        Assert.True(jwt.ValidTo > DateTime.UtcNow);

        var refused = await factory.CreateClient().PostAsJsonAsync("/api/auth/login", new LoginModel { Email = TeamLeadEmail, Password = "nope" });
        Assert.False((await refused.Content.ReadFromJsonAsync<AuthResponse>())!.Succeeded);

        // API logout needs a token: an anonymous client gets 401 and a bearer client 200.
        Assert.Equal(HttpStatusCode.Unauthorized, (await factory.CreateClient().PostAsync("/api/auth/logout", null)).StatusCode);
        var bearer = await factory.BearerClientAsync(TeamLeadEmail, TeamLeadPassword);
        Assert.Equal(HttpStatusCode.OK, (await bearer.PostAsync("/api/auth/logout", null)).StatusCode);
    }

    [Fact]
    public async Task Change_password_refuses_a_wrong_current_password_and_applies_a_right_one()
    {
        await factory.CreateClient().PostAsJsonAsync("/api/auth/register", new RegisterModel("Mala", "mala@shop.example", "9000000003", "old-pass", null, "Shop"));
        var client = await factory.BearerClientAsync("mala@shop.example", "old-pass");

        var wrong = await (await client.PostAsJsonAsync("/api/auth/change-password", new ChangePasswordModel("not-it", "new-pass"))).Content.ReadFromJsonAsync<AuthResponse>();
        Assert.False(wrong!.Succeeded);
        // The old password is used to sign in again right after the refused change, and the new
        // one after the accepted change, so each step's effect on the stored password is checked
        // by a fresh sign-in.
        await factory.BearerClientAsync("mala@shop.example", "old-pass");

        var right = await (await client.PostAsJsonAsync("/api/auth/change-password", new ChangePasswordModel("old-pass", "new-pass"))).Content.ReadFromJsonAsync<AuthResponse>();
        Assert.True(right!.Succeeded);
        await factory.BearerClientAsync("mala@shop.example", "new-pass");
    }
}
