/*
 * Wraps one HttpClient for the app's calls to the web server and sends the signed-in user's JWT as
 * a bearer header. The constructor copies any token the auth state provider already holds onto the
 * client. Login, registration and logout then keep the provider and the header in step. GetAsync,
 * SendAsync and SendForSuccessAsync catch every exception and report failure as default or false,
 * and the typed methods below are thin route wrappers over them.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;

namespace LorvaNo.SharedUI.Services;

/// <summary>
/// Client of the web server's HTTP API. It sends the JWT that ApiAuthenticationStateProvider
/// holds on the shared HttpClient, so the other Api* clients built on the same HttpClient send it
/// too. Reads return null (or an empty list where callers enumerate without a check) when the
/// call fails.
/// </summary>
public class ApiService
{
    private readonly HttpClient _httpClient;
    private readonly ApiAuthenticationStateProvider _authStateProvider;

    public ApiService(HttpClient httpClient, ApiAuthenticationStateProvider authStateProvider)
    {
        _httpClient = httpClient;
        _authStateProvider = authStateProvider;
        // Restores the header for a token kept from an earlier session, so the first request after
        // start-up is already authenticated.
        SetBearer(_authStateProvider.GetToken());
    }

    private void SetBearer(string? token)
    {
        // The header sits on DefaultRequestHeaders, so it applies to every request sent through
        // this HttpClient instance; a null or blank token removes it rather than sending an empty
        // Bearer value.
        _httpClient.DefaultRequestHeaders.Authorization =
            string.IsNullOrWhiteSpace(token) ? null : new AuthenticationHeaderValue("Bearer", token);
    }

    public async Task<T?> GetAsync<T>(string url)
    {
        try
        {
            var response = await _httpClient.GetAsync(url);
            // A non-success status and any thrown exception, including a body that is not valid
            // JSON for T, both end as default, so callers cannot tell a 404 from an unreachable
            // server.
            return response.IsSuccessStatusCode ? await response.Content.ReadFromJsonAsync<T>() : default;
        }
        catch
        {
            return default;
        }
    }

    public async Task<TResult?> SendAsync<TResult>(HttpMethod method, string url, object? body = null)
    {
        try
        {
            using var request = new HttpRequestMessage(method, url);
            // Serializing with the runtime type rather than object keeps the properties of
            // anonymous types and derived classes in the JSON.
            if (body != null) request.Content = JsonContent.Create(body, body.GetType());
            var response = await _httpClient.SendAsync(request);
            // A known length of zero skips deserializing, which would throw on an empty body; when
            // the length is unknown, as with chunked responses, the body is still read.
            return response.IsSuccessStatusCode && response.Content.Headers.ContentLength != 0
                ? await response.Content.ReadFromJsonAsync<TResult>()
                : default;
        }
        catch
        {
            return default;
        }
    }

    public Task<TResult?> PostAsync<TResult>(string url, object body) => SendAsync<TResult>(HttpMethod.Post, url, body);

    public async Task<bool> SendForSuccessAsync(HttpMethod method, string url, object? body = null)
    {
        try
        {
            using var request = new HttpRequestMessage(method, url);
            if (body != null) request.Content = JsonContent.Create(body, body.GetType());
            // Only the status code matters here; the response body is never read.
            return (await _httpClient.SendAsync(request)).IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    public static string Query(params (string Name, object? Value)[] parameters)
    {
        // Drops parameters that are null or print as an empty string, formats DateTime values as
        // yyyy-MM-dd and escapes each value but not the name. For example, ("districtId", 5) and
        // ("search", null) give ?districtId=5, and when nothing survives the result is an empty
        // string, so the route stays bare.
        var parts = parameters.Where(p => p.Value != null && p.Value.ToString() != "")
            .Select(p => p.Name + "=" + Uri.EscapeDataString(p.Value is DateTime d ? d.ToString("yyyy-MM-dd") : p.Value!.ToString()!));
        var query = string.Join("&", parts);
        return query.Length == 0 ? "" : "?" + query;
    }

    // ---------- Addresses ----------

    private string Resolve(string path) =>
        _httpClient.BaseAddress == null ? path : new Uri(_httpClient.BaseAddress, path).ToString();

    public string FormatImageUrl(string? url)
    {
        if (string.IsNullOrWhiteSpace(url)) return string.Empty;
        return Uri.TryCreate(url, UriKind.Absolute, out var absolute) && absolute.Scheme.StartsWith("http") ? url : Resolve(url);
    }

    public string FormatDownloadUrl(string? url, int productId)
    {
        // A missing link or the placeholder # falls back to the server's download route for the
        // product; with a product id of zero or less, # is returned.
        if (string.IsNullOrWhiteSpace(url) || url == "#")
            return productId > 0 ? Resolve($"api/download/{productId}") : "#";
        return FormatImageUrl(url);
    }

    // ---------- Account ----------

    public async Task<AuthResponse?> LoginAsync(string email, string password)
    {
        // A null reply, from a failed status or an unreachable server, becomes a failed
        // AuthResponse, so callers still get a message to show.
        var response = await PostAsync<AuthResponse>("api/auth/login", new LoginModel { Email = email, Password = password })
            ?? new AuthResponse(false, "", "Invalid credentials or server unreachable.", "");
        if (response.Succeeded && !string.IsNullOrWhiteSpace(response.Token))
        {
            // The provider and the client header are updated together so the UI's auth state and
            // later requests agree; only a successful reply with a non-blank token changes either.
            _authStateProvider.MarkUserAsAuthenticated(response.Token);
            SetBearer(response.Token);
        }
        return response;
    }

    public async Task<AuthResponse?> RegisterAsync(RegisterModel model)
    {
        var response = await PostAsync<AuthResponse>("api/auth/register", model)
            ?? new AuthResponse(false, "", "Registration failed or server unreachable.", "");
        if (response.Succeeded && !string.IsNullOrWhiteSpace(response.Token))
        {
            _authStateProvider.MarkUserAsAuthenticated(response.Token);
            SetBearer(response.Token);
        }
        return response;
    }

    public async Task LogoutAsync()
    {
        // The server call goes first, while the bearer header is still set, because that route
        // requires authorization; its result is ignored, and the local sign-out happens even if
        // the server cannot be reached.
        await SendForSuccessAsync(HttpMethod.Post, "api/auth/logout");
        _authStateProvider.MarkUserAsLoggedOut();
        SetBearer(null);
    }

    public Task<AuthResponse?> ChangePasswordAsync(string currentPassword, string newPassword) =>
        PostAsync<AuthResponse>("api/auth/change-password", new ChangePasswordModel(currentPassword, newPassword));

    // ---------- Store and checkout ----------

    public Task<ProductDto?> GetProductByIdAsync(int productId) => GetAsync<ProductDto>($"api/checkout/product/{productId}");

    public Task<CheckoutInfoDto?> GetCheckoutInfoAsync(int productId) => GetAsync<CheckoutInfoDto>($"api/checkout/info/{productId}");

    public Task<ValidateDiscountResponse?> ValidateDiscountCodeAsync(string code, int productId) =>
        PostAsync<ValidateDiscountResponse>("api/checkout/validate-discount", new ValidateDiscountRequest(code, productId));

    public Task<FullCoinPaymentResponse?> ProcessFullCoinPaymentAsync(FullCoinPaymentRequest request) =>
        PostAsync<FullCoinPaymentResponse>("api/checkout/full-coin", request);

    public Task<CreateCheckoutSessionResponse?> CreateCheckoutSessionAsync(CreateCheckoutSessionRequest request) =>
        PostAsync<CreateCheckoutSessionResponse>("api/checkout/session", request);

    public Task<SessionStatusResponse?> GetSessionStatusAsync(string sessionId) =>
        GetAsync<SessionStatusResponse>($"api/checkout/session/{Uri.EscapeDataString(sessionId)}");

    public Task<RazorpayConfigDto?> GetRazorpayConfigAsync() => GetAsync<RazorpayConfigDto>("api/checkout/razorpay-config");

    public Task<CreateOrderResponse?> CreateRazorpayOrderAsync(int productId, decimal amount, string planType) =>
        PostAsync<CreateOrderResponse>("api/checkout/razorpay-order", new { productId, amount, planType });

    public Task<VerifyPaymentResponse?> VerifyRazorpayPaymentAsync(VerifyPaymentRequest request) =>
        PostAsync<VerifyPaymentResponse>("api/checkout/verify", request);

    public async Task<List<MyAppItemDto>> GetMyAppsAsync() => await GetAsync<List<MyAppItemDto>>("api/myapps") ?? new();

    // ---------- Admin ----------

    public async Task<string?> UploadProductFileAsync(Stream stream, string fileName)
    {
        try
        {
            // Disposing the multipart content also disposes the StreamContent and the caller's
            // stream inside it, so that stream cannot be reused after this call.
            using var content = new MultipartFormDataContent();
            // The form field is named file to match the IFormFile parameter of the server's upload
            // endpoint.
            content.Add(new StreamContent(stream), "file", fileName);
            var response = await _httpClient.PostAsync("api/products/upload", content);
            if (!response.IsSuccessStatusCode) return null;
            // Returns only the stored file's URL, a path under /Uploads that FormatImageUrl or
            // FormatDownloadUrl can make absolute.
            return (await response.Content.ReadFromJsonAsync<UploadFileResult>())?.Url;
        }
        catch
        {
            return null;
        }
    }

    // ---------- Employee ----------

    public async Task<AuthResponse?> SaveCustomerReceiptAsync(CustomerReceiptRequest request) =>
        await PostAsync<AuthResponse>("api/employee/receipts", request)
        ?? new AuthResponse(false, "", "Failed to save the receipt.", "");

    public async Task<List<CustomerReceiptItemDto>> GetCustomerReceiptsAsync() =>
        await GetAsync<List<CustomerReceiptItemDto>>("api/employee/receipts") ?? new();

    // ---------- Team lead ----------

    public Task<FullTeamLeadDashboardDto?> GetTeamLeadDashboardFullAsync() => GetAsync<FullTeamLeadDashboardDto>("api/teamlead/dashboard");

    /// <summary>
    /// Query drops a null districtId, so this asks for constituencies without a district filter.
    /// </summary>
    public async Task<List<ConstituencyDto>> GetTeamLeadConstituenciesAsync(int? districtId = null) =>
        await GetAsync<List<ConstituencyDto>>("api/teamlead/constituencies" + Query(("districtId", districtId))) ?? new();

    public Task<LorvaNo.Domain.TeamLeadProfileDto?> GetTeamLeadProfileAsync() =>
        GetAsync<LorvaNo.Domain.TeamLeadProfileDto>("api/teamlead/profile");

    public Task<TeamLeadConstituenciesReportDto?> GetTeamLeadConstituenciesDetailedAsync(
        string? datePreset, DateTime? fromDate, DateTime? toDate, int? districtId, string? search) =>
        GetAsync<TeamLeadConstituenciesReportDto>("api/teamlead/constituencies/detailed" + Query(
            ("datePreset", datePreset), ("fromDate", fromDate), ("toDate", toDate), ("districtId", districtId), ("search", search)));

    /// <summary>
    /// Every filter is optional, and Query keeps only those with a value, so passing all nulls
    /// requests the unfiltered report.
    /// </summary>
    public Task<TeamLeadProductOrdersReportDto?> GetTeamLeadProductOrdersAsync(string? preset, DateTime? fromDate, DateTime? toDate,
        int? districtId, int? employeeId, int? productId, string? search, int? constituencyId) =>
        GetAsync<TeamLeadProductOrdersReportDto>("api/teamlead/product-orders" + Query(
            ("preset", preset), ("fromDate", fromDate), ("toDate", toDate), ("districtId", districtId), ("employeeId", employeeId),
            ("productId", productId), ("search", search), ("constituencyId", constituencyId)));

    public async Task<List<Career>> GetTeamLeadCareersAsync(string? filterStatus, string? search) =>
        await GetAsync<List<Career>>("api/teamlead/careers" + Query(("filterStatus", filterStatus), ("search", search))) ?? new();

    public Task<Career?> GetTeamLeadCareerByIdAsync(int id) => GetAsync<Career>($"api/teamlead/careers/{id}");

    /// <summary>
    /// Returns false on failure rather than throwing, unlike the repository writes.
    /// </summary>
    public Task<bool> UpdateTeamLeadCareerAsync(Career career) => SendForSuccessAsync(HttpMethod.Put, "api/teamlead/careers", career);

    public Task<bool> DeleteTeamLeadCareerAsync(int id) => SendForSuccessAsync(HttpMethod.Delete, $"api/teamlead/careers/{id}");

    public Task<TeamLeadSalesReportDto?> GetTeamLeadSalesReportAsync(string? preset, DateTime? fromDate, DateTime? toDate,
        int? productId, int? districtId, int? constituencyId, string? search) =>
        GetAsync<TeamLeadSalesReportDto>("api/teamlead/sales-report" + Query(
            ("preset", preset), ("fromDate", fromDate), ("toDate", toDate), ("productId", productId), ("districtId", districtId),
            ("constituencyId", constituencyId), ("search", search)));
}
