/*
 * Adapts ApiService to IAuthService. Each of the three methods awaits the matching ApiService call
 * and returns its result unchanged, including a null AuthResponse, so login, registration and
 * logout behaviour all come from ApiService.
 */
using System.Threading.Tasks;
using LorvaNo.Domain;

namespace LorvaNo.SharedUI.Services
{
    public class ApiAuthService : IAuthService
    {
        private readonly ApiService _apiService;

        public ApiAuthService(ApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task<AuthResponse?> LoginAsync(string email, string password)
        {
            return await _apiService.LoginAsync(email, password);
        }

        public async Task<AuthResponse?> RegisterAsync(RegisterModel model)
        {
            return await _apiService.RegisterAsync(model);
        }

        public async Task LogoutAsync()
        {
            await _apiService.LogoutAsync();
        }
    }
}
