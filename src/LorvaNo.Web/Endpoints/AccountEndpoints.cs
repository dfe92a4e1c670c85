/*
 * Maps sign-in, registration and sign-out in two forms. Routes under /api/account take the web
 * pages' HTML form posts, sign in with a cookie and answer with redirects. Routes under /api/auth
 * take JSON from the app and answer with an AuthResponse carrying a JWT. Both groups use
 * AccountService to check credentials and create users.
 */
using LorvaNo.Domain;
using LorvaNo.Infrastructure.Data;
using LorvaNo.Web.Services;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;

namespace LorvaNo.Web.Endpoints;

public static class AccountEndpoints
{
    public static void MapAccountEndpoints(this IEndpointRouteBuilder app)
    {
        // The pages' own HTML forms (no antiforgery token in them): cookie sign-in and redirects.
        var forms = app.MapGroup("/api/account").DisableAntiforgery();

        forms.MapPost("/login", async ([FromForm] string? email, [FromForm] string? password, [FromForm] string? returnUrl,
            AccountService accounts, SignInManager<ApplicationUser> signIn) =>
        {
            var (user, message) = await accounts.CheckCredentialsAsync(email, password);
            if (user == null)
                return Results.Redirect($"/login?error=true&message={Uri.EscapeDataString(message)}");
            await signIn.SignInAsync(user, isPersistent: false);
            // The return address is followed only if it is a single-slash local path other than /,
            // /login or anything containing logout. For example, /orders is used, while
            // //other-host, /login or /account/logout send the user to the landing page for their
            // main role. A leading // would be read by browsers as another host.
            var isLocal = !string.IsNullOrEmpty(returnUrl) && returnUrl.StartsWith('/') && !returnUrl.StartsWith("//") &&
                returnUrl != "/" && !returnUrl.Equals("/login", StringComparison.OrdinalIgnoreCase) &&
                !returnUrl.Contains("logout", StringComparison.OrdinalIgnoreCase);
            return Results.Redirect(isLocal ? returnUrl! : AccountService.LandingPage(await accounts.MainRoleAsync(user)));
        });

        forms.MapPost("/register", async ([FromForm] string? name, [FromForm] string? email, [FromForm] string? phoneNumber,
            [FromForm] string? customerType, [FromForm] string? password, [FromForm] string? referralCode,
            AccountService accounts, SignInManager<ApplicationUser> signIn) =>
        {
            // Missing form fields become empty strings before validation; only the referral code
            // stays null.
            var (user, message) = await accounts.RegisterAsync(new RegisterModel(name ?? "", email ?? "", phoneNumber ?? "", password ?? "", referralCode, customerType ?? ""));
            if (user == null)
                return Results.Redirect($"/register?error=true&message={Uri.EscapeDataString(message)}");
            await signIn.SignInAsync(user, isPersistent: false);
            return Results.Redirect("/");
        });

        forms.MapPost("/logout", async (SignInManager<ApplicationUser> signIn) =>
        {
            await signIn.SignOutAsync();
            return Results.Redirect("/");
        });

        // The app's JSON API: a JWT instead of the cookie.
        var api = app.MapGroup("/api/auth");

        api.MapPost("/login", async (LoginModel model, AccountService accounts) =>
        {
            var (user, message) = await accounts.CheckCredentialsAsync(model.Email, model.Password);
            // A failed check still answers 200, with Succeeded false and an empty token, which
            // ApiService.LoginAsync reads as a failure.
            return user == null ? new AuthResponse(false, "", message, "") : await accounts.IssueTokenAsync(user, "Login successful.");
        });

        api.MapPost("/register", async (RegisterModel model, AccountService accounts) =>
        {
            var (user, message) = await accounts.RegisterAsync(model);
            return user == null ? new AuthResponse(false, "", message, "") : await accounts.IssueTokenAsync(user, message);
        });

        // Does nothing beyond confirming a valid token; the client ends the session by dropping
        // its own token.
        api.MapPost("/logout", () => Results.Ok()).RequireAuthorization();

        api.MapPost("/change-password", (ChangePasswordModel model, HttpContext http, AccountService accounts) =>
            accounts.ChangePasswordAsync(http.User, model.CurrentPassword, model.NewPassword)).RequireAuthorization();
    }
}
