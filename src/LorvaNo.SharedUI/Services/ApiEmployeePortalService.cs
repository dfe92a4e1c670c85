/*
 * Maps each employee-portal call to one ApiService request on an api/employee path. Reads go
 * through GetAsync, most writes through SendForSuccessAsync or PostAsync, and password change and
 * receipt saving use ApiService's own methods. Optional filters become query parameters built by
 * ApiService.Query. The class holds no state beyond the injected ApiService.
 */
using LorvaNo.Domain;

namespace LorvaNo.SharedUI.Services;

/// <summary>
/// The employee portal over the web server's api/employee endpoints, for the signed-in employee.
/// Reads return null (or an empty list) when the call fails.
/// </summary>
public class ApiEmployeePortalService(ApiService api) : IEmployeePortalService
{
    public Task<FullEmployeeDashboardDto?> GetDashboardAsync() => api.GetAsync<FullEmployeeDashboardDto>("api/employee/dashboard");

    public Task<EmployeeProfileDto?> GetProfileAsync() => api.GetAsync<EmployeeProfileDto>("api/employee/profile");

    /// <summary>
    /// Collapses the response to a flag, so a null response and a Succeeded of false both give
    /// false.
    /// </summary>
    public async Task<bool> ChangePasswordAsync(string currentPassword, string newPassword) =>
        (await api.ChangePasswordAsync(currentPassword, newPassword))?.Succeeded == true;

    /// <summary>
    /// Query gets named pairs whose values stay null when the caller sets no filter, so
    /// ApiService.Query alone decides how unset filters and dates appear in the URL.
    /// </summary>
    public Task<List<LedgerLogDto>?> GetLedgerReportAsync(DateTime? fromDate = null, DateTime? toDate = null) =>
        api.GetAsync<List<LedgerLogDto>>("api/employee/ledger" + ApiService.Query(("fromDate", fromDate), ("toDate", toDate)));

    public Task<List<CustomerDto>?> GetCustomersAsync(string? search = null) =>
        api.GetAsync<List<CustomerDto>>("api/employee/customers" + ApiService.Query(("search", search)));

    public Task<List<SalesmanDto>?> GetSalesmenAsync(string? search = null) =>
        api.GetAsync<List<SalesmanDto>>("api/employee/salesmen" + ApiService.Query(("search", search)));

    /// <summary>
    /// salesmanId is an int here but a string in GetSmLedgerReportAsync, and each is handed to
    /// Query as given.
    /// </summary>
    public Task<List<SmLedgerDto>?> GetSmLedgerAsync(int? salesmanId = null, DateTime? fromDate = null, DateTime? toDate = null) =>
        api.GetAsync<List<SmLedgerDto>>("api/employee/sm-ledger" + ApiService.Query(("salesmanId", salesmanId), ("fromDate", fromDate), ("toDate", toDate)));

    public Task<List<CustomerReceiptItemDto>?> GetCustomerReceiptsAsync() =>
        api.GetAsync<List<CustomerReceiptItemDto>>("api/employee/receipts");

    /// <summary>
    /// Only a success flag reaches the caller, and no response body is returned.
    /// </summary>
    public Task<bool> AddReceiptAsync(CustomerReceiptDto receipt) =>
        api.SendForSuccessAsync(HttpMethod.Post, "api/employee/receipts/add", receipt);

    public Task<bool> UpdateBankDetailsAsync(UpdateBankDetailsRequest request) =>
        api.SendForSuccessAsync(HttpMethod.Put, "api/employee/bank-details", request);

    /// <summary>
    /// Posts to the same path the salesman list is read from, and the reply is read as an
    /// AuthResponse.
    /// </summary>
    public Task<AuthResponse?> SaveSalesmanAsync(SaveSalesmanRequest request) =>
        api.PostAsync<AuthResponse>("api/employee/salesmen", request);

    /// <summary>
    /// All five filters are optional and go into the query string in this order.
    /// </summary>
    public Task<List<DetailedCustomerDto>?> GetDetailedCustomersAsync(DateTime? fromDate = null, DateTime? toDate = null,
        string? status = null, string? customerType = null, string? search = null) =>
        api.GetAsync<List<DetailedCustomerDto>>("api/employee/customers/detailed" + ApiService.Query(("fromDate", fromDate), ("toDate", toDate),
            ("status", status), ("customerType", customerType), ("search", search)));

    public Task<LedgerReportDto?> GetFullLedgerReportAsync(DateTime? fromDate = null, DateTime? toDate = null, string? tranType = null) =>
        api.GetAsync<LedgerReportDto>("api/employee/ledger/full" + ApiService.Query(("fromDate", fromDate), ("toDate", toDate), ("tranType", tranType)));

    public Task<SmLedgerReportDto?> GetSmLedgerReportAsync(string? salesmanId, DateTime? fromDate = null, DateTime? toDate = null) =>
        api.GetAsync<SmLedgerReportDto>("api/employee/sm-ledger/report" + ApiService.Query(("salesmanId", salesmanId), ("fromDate", fromDate), ("toDate", toDate)));

    public Task<AuthResponse?> SaveCustomerReceiptAsync(CustomerReceiptRequest request) => api.SaveCustomerReceiptAsync(request);

    public Task<List<ConstituencyCareerDto>?> GetConstituencyUnassignedCareersAsync() =>
        api.GetAsync<List<ConstituencyCareerDto>>("api/employee/constituency-careers");

    /// <summary>
    /// Uri.EscapeDataString keeps the id inside one path segment, so "A/1" becomes "A%2F1". The
    /// decimal is awaited straight from GetAsync&lt;decimal&gt; with no null check.
    /// </summary>
    public async Task<decimal> GetCustomerPendingBalanceAsync(string customerId) =>
        await api.GetAsync<decimal>($"api/employee/customers/{Uri.EscapeDataString(customerId)}/pending-balance");
}
