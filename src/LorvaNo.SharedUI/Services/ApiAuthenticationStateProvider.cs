/*
 * Supplies Blazor's authentication state and manages a client-side JWT.
 * GetAuthenticationStateAsync prefers an authenticated HttpContext user; failing that, it fills
 * the token field from MAUI Preferences when the field is empty, converts the token into a
 * principal, and otherwise returns an anonymous principal. MarkUserAsAuthenticated and
 * MarkUserAsLoggedOut update the field and the stored copy, then notify subscribers. Preferences
 * is reached only through reflection. When no Preferences type can be found, every storage call
 * does nothing and the token lives only in the field.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Claims;
using System.IdentityModel.Tokens.Jwt;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Components.Authorization;

namespace LorvaNo.SharedUI.Services
{
    /// <summary>
    /// Auth state comes from two sources. The server session principal, when an HttpContext exists,
    /// is checked first; otherwise a JWT held by this instance is used, backed by MAUI
    /// Preferences.
    /// </summary>
    public class ApiAuthenticationStateProvider : AuthenticationStateProvider
    {
        /// <summary>
        /// This can be null despite the null-forgiving assignment. GetAuthenticationStateAsync
        /// reads it with ?., so a null accessor behaves like having no HttpContext.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Held per instance: one per circuit on the server, the app's single one on a phone.
        /// </summary>
        private string? _token;
        /// <summary>
        /// The single key used by the Get, Set and Remove calls, so all three touch the same stored
        /// entry.
        /// </summary>
        private const string TokenKey = "lorvano_auth_token";

        public ApiAuthenticationStateProvider(IHttpContextAccessor? httpContextAccessor = null)
        {
            _httpContextAccessor = httpContextAccessor!;
            // Loading here means GetToken can return a stored token before any state query has
            // run.
            LoadTokenFromStorage();
        }

        /// <summary>
        /// Tries three assembly-qualified names, then scans every loaded assembly. It returns null
        /// on hosts without MAUI, which each caller treats as "no storage". The lookup is repeated
        /// on every call rather than cached.
        /// </summary>
        private static Type? GetPreferencesType()
        {
            try
            {
                // 1. Try standard direct lookup in all common MAUI assemblies
                Type? type = Type.GetType("Microsoft.Maui.Storage.Preferences, Microsoft.Maui.Essentials") ??
                             Type.GetType("Microsoft.Maui.Storage.Preferences, Microsoft.Maui.Controls") ??
                             Type.GetType("Microsoft.Maui.Storage.Preferences, Microsoft.Maui");
                if (type != null) return type;

                // 2. Scan all loaded assemblies in the AppDomain
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType("Microsoft.Maui.Storage.Preferences");
                    if (type != null) return type;
                }
            }
            catch { }
            return null;
        }

        private static string? GetPersistentToken()
        {
            try
            {
                var type = GetPreferencesType();
                if (type != null)
                {
                    // Looks for the static Get(string, string) first. The string.Empty default is
                    // what comes back when the key is absent, and LoadTokenFromStorage's
                    // IsNullOrWhiteSpace check discards it.
                    var getMethod = type.GetMethod("Get", new Type[] { typeof(string), typeof(string) });
                    if (getMethod != null)
                    {
                        return getMethod.Invoke(null, new object[] { TokenKey, string.Empty }) as string;
                    }
                    else
                    {
                        // When no static Get exists, falls back to the static Default property and
                        // calls Get on the instance it returns.
                        var defaultProp = type.GetProperty("Default", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                        if (defaultProp != null)
                        {
                            var defaultInstance = defaultProp.GetValue(null);
                            if (defaultInstance != null)
                            {
                                var getInstanceMethod = defaultInstance.GetType().GetMethod("Get", new Type[] { typeof(string), typeof(string) });
                                if (getInstanceMethod != null)
                                {
                                    return getInstanceMethod.Invoke(defaultInstance, new object[] { TokenKey, string.Empty }) as string;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }

            return null;
        }

        private static void SetPersistentToken(string token)
        {
            try
            {
                var type = GetPreferencesType();
                if (type != null)
                {
                    // Uses the same lookup order as GetPersistentToken: a static Set(string,
                    // string) first, then the Default instance.
                    var setMethod = type.GetMethod("Set", new Type[] { typeof(string), typeof(string) });
                    if (setMethod != null)
                    {
                        setMethod.Invoke(null, new object[] { TokenKey, token });
                    }
                    else
                    {
                        var defaultProp = type.GetProperty("Default", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                        if (defaultProp != null)
                        {
                            var defaultInstance = defaultProp.GetValue(null);
                            if (defaultInstance != null)
                            {
                                var setInstanceMethod = defaultInstance.GetType().GetMethod("Set", new Type[] { typeof(string), typeof(string) });
                                if (setInstanceMethod != null)
                                {
                                    setInstanceMethod.Invoke(defaultInstance, new object[] { TokenKey, token });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        private static void RemovePersistentToken()
        {
            try
            {
                var type = GetPreferencesType();
                if (type != null)
                {
                    // Remove takes only the key, so the lookup asks for a single-string signature.
                    var removeMethod = type.GetMethod("Remove", new Type[] { typeof(string) });
                    if (removeMethod != null)
                    {
                        removeMethod.Invoke(null, new object[] { TokenKey });
                    }
                    else
                    {
                        var defaultProp = type.GetProperty("Default", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                        if (defaultProp != null)
                        {
                            var defaultInstance = defaultProp.GetValue(null);
                            if (defaultInstance != null)
                            {
                                var removeInstanceMethod = defaultInstance.GetType().GetMethod("Remove", new Type[] { typeof(string) });
                                if (removeInstanceMethod != null)
                                {
                                    removeInstanceMethod.Invoke(defaultInstance, new object[] { TokenKey });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        private void LoadTokenFromStorage()
        {
            // A held token always wins, so storage is read only when the field is empty and a
            // stored value never replaces the in-memory one.
            if (!string.IsNullOrWhiteSpace(_token))
            {
                return;
            }

            try
            {
                var persistentToken = GetPersistentToken();
                if (!string.IsNullOrWhiteSpace(persistentToken))
                {
                    _token = persistentToken;
                }
            }
            catch
            {
                // Safe fail
            }
        }

        /// <summary>
        /// The cookie principal is checked first, so during a request with a signed-in HttpContext
        /// user any held JWT is ignored.
        /// </summary>
        public override Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            // 1. Cookie login principal
            var user = _httpContextAccessor?.HttpContext?.User;
            if (user?.Identity?.IsAuthenticated == true)
            {
                return Task.FromResult(new AuthenticationState(user));
            }

            // 2. JWT persistence token login
            LoadTokenFromStorage();

            if (!string.IsNullOrWhiteSpace(_token))
            {
                try
                {
                    // ReadJwtToken throws on a string that is not a JWT. The catch then clears
                    // both the field and storage, so the same string is not read again. An expired
                    // token does not throw; it yields an anonymous identity and falls through to
                    // the return below.
                    var authenticatedUser = CreateClaimsPrincipal(_token);
                    if (authenticatedUser.Identity?.IsAuthenticated == true)
                    {
                        return Task.FromResult(new AuthenticationState(authenticatedUser));
                    }
                }
                catch
                {
                    ClearTokenStorage();
                }
            }

            // A ClaimsIdentity with no authentication type reports IsAuthenticated as false.
            return Task.FromResult(new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity())));
        }

        /// <summary>
        /// The token is held and persisted before it is parsed. If parsing throws, listeners
        /// receive a fallback principal with only a Name claim "User" and authentication type
        /// "jwt"; it counts as authenticated but matches no role. If the token is expired,
        /// CreateClaimsPrincipal clears the token that was just saved and listeners receive an
        /// anonymous principal.
        /// </summary>
        public void MarkUserAsAuthenticated(string token)
        {
            _token = token;
            SaveTokenStorage(token);

            try
            {
                var user = CreateClaimsPrincipal(token);
                NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(user)));
            }
            catch (Exception)
            {
                var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "User") }, "jwt");
                var user = new ClaimsPrincipal(identity);
                NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(user)));
            }
        }

        public void MarkUserAsLoggedOut()
        {
            // This clears only the JWT. An authenticated HttpContext user would still be returned
            // by GetAuthenticationStateAsync.
            ClearTokenStorage();
            var identity = new ClaimsIdentity();
            var user = new ClaimsPrincipal(identity);
            NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(user)));
        }

        /// <summary>
        /// Persists only; the caller sets the field.
        /// </summary>
        private static void SaveTokenStorage(string token)
        {
            SetPersistentToken(token);
        }

        /// <summary>
        /// Clears both copies, so LoadTokenFromStorage cannot bring the token back.
        /// </summary>
        private void ClearTokenStorage()
        {
            _token = null;
            RemovePersistentToken();
        }

        private ClaimsPrincipal CreateClaimsPrincipal(string token)
        {
            var handler = new JwtSecurityTokenHandler();
            // ReadJwtToken decodes the header and payload; expiry is the only check made here.
            var jwt = handler.ReadJwtToken(token);
            
            // ValidTo is UTC, and it is DateTime.MinValue when the token has no exp claim, so such
            // a token is treated as expired. Clearing here also wipes storage when this is called
            // from MarkUserAsAuthenticated.
            if (jwt.ValidTo < DateTime.UtcNow)
            {
                ClearTokenStorage();
                return new ClaimsPrincipal(new ClaimsIdentity());
            }

            var claims = jwt.Claims.ToList();

            // Normalize any token role claim (short "role", the standard role claim type, or any type ending in "/role")
            foreach (var role in claims.Where(c => c.Type == "role" || c.Type == ClaimTypes.Role || c.Type.EndsWith("/role")).Select(c => c.Value).Distinct().ToList())
            {
                if (!claims.Any(c => c.Type == ClaimTypes.Role && c.Value == role))
                {
                    claims.Add(new Claim(ClaimTypes.Role, role));
                }
            }

            // Explicitly specify the authentication type, name claim type and role claim type so role checks work
            var identity = new ClaimsIdentity(claims, "jwt", ClaimTypes.Name, ClaimTypes.Role);
            return new ClaimsPrincipal(identity);
        }

        /// <summary>
        /// Refills the field from storage when it is empty; the result can still be null.
        /// </summary>
        public string? GetToken()
        {
            LoadTokenFromStorage();
            return _token;
        }
    }
}
