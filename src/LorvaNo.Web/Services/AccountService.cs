/*
 * Wraps ASP.NET Core Identity for credential checks, registration, password changes, role lookup
 * and JWT issue. A login normally calls CheckCredentialsAsync first, then either signs in with the
 * cookie or calls IssueTokenAsync. Both paths report the role from MainRoleAsync, which
 * LandingPage turns into a start page. SigningKey is static so that Program can validate tokens
 * with the same key used here to sign them.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using LorvaNo.Domain;
using LorvaNo.Infrastructure.Data;
using Microsoft.AspNetCore.Identity;
using Microsoft.IdentityModel.Tokens;

namespace LorvaNo.Web.Services;

/// <summary>
/// Sign-in, registration and password changes, shared by the web forms (cookie) and the app's
/// API (JWT).
/// </summary>
public class AccountService(UserManager<ApplicationUser> userManager, SignInManager<ApplicationUser> signInManager, IConfiguration configuration)
{
    public const string BearerScheme = "Bearer";

    public async Task<ApplicationUser?> FindAsync(string? emailOrName)
    {
        if (string.IsNullOrWhiteSpace(emailOrName)) return null;
        // The trimmed input is tried as an email first and then as a user name; RegisterAsync sets
        // UserName to the email, so registered users match either way.
        return await userManager.FindByEmailAsync(emailOrName.Trim()) ?? await userManager.FindByNameAsync(emailOrName.Trim());
    }

    public Task<ApplicationUser?> CurrentUserAsync(ClaimsPrincipal principal) => userManager.GetUserAsync(principal);

    /// <summary>
    /// The role a user's landing page follows, in the order the login page checks them.
    /// </summary>
    public async Task<string> MainRoleAsync(ApplicationUser user)
    {
        var roles = await userManager.GetRolesAsync(user);
        // The first listed role the user holds wins. For example, roles {Customer, TeamLead} give
        // "TeamLead". A role outside the list is used only when no listed role matches, and a user
        // with no roles gets "".
        return new[] { "Admin", "TeamLead", "Employee", "Customer" }.FirstOrDefault(roles.Contains) ?? roles.FirstOrDefault() ?? "";
    }

    /// <summary>
    /// Any unknown or empty role, including "Customer", lands on "/".
    /// </summary>
    public static string LandingPage(string role) => role switch
    {
        "Admin" => "/admin",
        "TeamLead" => "/teamlead/dashboard",
        "Employee" => "/employee/dashboard",
        _ => "/"
    };

    /// <summary>
    /// Checks the credentials; the user is returned only when the password is right.
    /// </summary>
    public async Task<(ApplicationUser? User, string Message)> CheckCredentialsAsync(string? email, string? password)
    {
        if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(password))
            return (null, "Please enter both email and password.");
        var user = await FindAsync(email);
        if (user == null) return (null, "Invalid email or password. Please try again.");
        // The password is checked without issuing a cookie, and with lockoutOnFailure false
        // failures do not count toward lockout. An unknown user and a wrong password get the same
        // message.
        var result = await signInManager.CheckPasswordSignInAsync(user, password, lockoutOnFailure: false);
        return result.Succeeded ? (user, "") : (null, "Invalid email or password. Please try again.");
    }

    public async Task<(ApplicationUser? User, string Message)> RegisterAsync(RegisterModel model)
    {
        if (string.IsNullOrWhiteSpace(model.Name) || string.IsNullOrWhiteSpace(model.Email) ||
            string.IsNullOrWhiteSpace(model.PhoneNumber) || string.IsNullOrWhiteSpace(model.Password))
            return (null, "Please fill in all required fields.");
        // Only a duplicate email is checked here; other rejections come back from CreateAsync as
        // Identity's error descriptions.
        if (await userManager.FindByEmailAsync(model.Email.Trim()) != null)
            return (null, "An account with this email already exists.");

        var user = new ApplicationUser
        {
            UserName = model.Email.Trim(),
            Email = model.Email.Trim(),
            PhoneNumber = model.PhoneNumber.Trim(),
            CustomerName = model.Name.Trim(),
            CustomerType = string.IsNullOrWhiteSpace(model.CustomerType) ? "Customer" : model.CustomerType,
            ReferralCode = string.IsNullOrWhiteSpace(model.ReferralCode) ? null : model.ReferralCode.Trim().ToUpperInvariant(),
            IsActive = true
        };
        // The password is validated against the Identity options set in Program; on failure the
        // messages are joined with spaces.
        var result = await userManager.CreateAsync(user, model.Password);
        if (!result.Succeeded) return (null, string.Join(" ", result.Errors.Select(e => e.Description)));
        // Every new account is put in the Customer role, whatever CustomerType was given.
        await userManager.AddToRoleAsync(user, "Customer");
        return (user, "Registration successful.");
    }

    public async Task<AuthResponse> ChangePasswordAsync(ClaimsPrincipal principal, string currentPassword, string newPassword)
    {
        var user = await userManager.GetUserAsync(principal);
        if (user == null) return new AuthResponse(false, "", "User not found.", "");
        // Null passwords become empty strings, so Identity reports a failed change instead of
        // receiving null.
        var result = await userManager.ChangePasswordAsync(user, currentPassword ?? "", newPassword ?? "");
        if (!result.Succeeded) return new AuthResponse(false, "", string.Join(" ", result.Errors.Select(e => e.Description)), "");
        // A successful change returns no token, only the message and the main role.
        return new AuthResponse(true, "", "Password changed successfully.", await MainRoleAsync(user));
    }

    public static SymmetricSecurityKey SigningKey(IConfiguration configuration) =>
        new(Encoding.UTF8.GetBytes(configuration["Jwt:Key"] ?? throw new InvalidOperationException("Jwt:Key is not configured.")));

    /// <summary>
    /// A signed JWT with the user's name, id, email and roles ("role" claims), as the app's
    /// ApiAuthenticationStateProvider reads it.
    /// </summary>
    public async Task<AuthResponse> IssueTokenAsync(ApplicationUser user, string message)
    {
        var claims = new List<Claim>
        {
            new(ClaimTypes.Name, user.UserName ?? user.Email ?? ""),
            new(ClaimTypes.NameIdentifier, user.Id),
            new("email", user.Email ?? "")
        };
        // Roles use the short "role" claim type, one claim per role.
        claims.AddRange((await userManager.GetRolesAsync(user)).Select(r => new Claim("role", r)));
        // The token expires seven days after issue and is signed with HMAC-SHA256 using the
        // configured key.
        var token = new JwtSecurityToken(configuration["Jwt:Issuer"], configuration["Jwt:Audience"], claims,
            expires: DateTime.UtcNow.AddDays(7),
            signingCredentials: new SigningCredentials(SigningKey(configuration), SecurityAlgorithms.HmacSha256));
        return new AuthResponse(true, new JwtSecurityTokenHandler().WriteToken(token), message, await MainRoleAsync(user));
    }
}
