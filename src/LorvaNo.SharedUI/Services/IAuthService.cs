/*
 * Declares the login, registration and logout calls; login and register return an AuthResponse.
 */
using LorvaNo.Domain;

namespace LorvaNo.SharedUI.Services;

public interface IAuthService
{
    Task<AuthResponse> LoginAsync(string email, string password);
    Task<AuthResponse> RegisterAsync(RegisterModel model);
    Task LogoutAsync();
}
