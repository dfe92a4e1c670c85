/*
 * Declares the employee portal's asynchronous operations: dashboard and profile reads, password
 * change, ledger and customer reports, receipts and salesman saving. Most reads return nullable
 * results, so callers must handle null.
 */
using LorvaNo.Domain;

namespace LorvaNo.SharedUI.Services;

public interface IEmployeePortalService
{
    Task<FullEmployeeDashboardDto?> GetDashboardAsync();
    Task<EmployeeProfileDto?> GetProfileAsync();
    /// <summary>
    /// Reports the outcome only as a boolean success flag.
    /// </summary>
    Task<bool> ChangePasswordAsync(string currentPassword, string newPassword);
    Task<List<LedgerLogDto>?> GetLedgerReportAsync(DateTime? fromDate = null, DateTime? toDate = null);
        Task<List<CustomerDto>?> GetCustomersAsync(string? search = null);
        Task<List<SalesmanDto>?> GetSalesmenAsync(string? search = null);
    // Sales Representative Ledger
    Task<List<SmLedgerDto>?> GetSmLedgerAsync(
        int? salesmanId = null,
        DateTime? fromDate = null,
        DateTime? toDate = null);

    // Customer Receipts
    Task<List<LorvaNo.Domain.CustomerReceiptItemDto>?> GetCustomerReceiptsAsync();
    Task<bool> AddReceiptAsync(CustomerReceiptDto receipt);

    // For Editing Bank Details
    Task<bool> UpdateBankDetailsAsync(UpdateBankDetailsRequest request);
    /// <summary>
    /// Save operations return a nullable AuthResponse instead of a plain bool.
    /// </summary>
    Task<LorvaNo.Domain.AuthResponse?> SaveSalesmanAsync(SaveSalesmanRequest request);

    // Detailed Customers Report
    Task<List<LorvaNo.Domain.DetailedCustomerDto>?> GetDetailedCustomersAsync(
        DateTime? fromDate = null,
        DateTime? toDate = null,
        string? status = null,
        string? customerType = null,
        string? search = null);
    Task<LedgerReportDto?> GetFullLedgerReportAsync(DateTime? fromDate = null, DateTime? toDate = null, string? tranType = null);
    /// <summary>
    /// Here salesmanId is a string, while GetSmLedgerAsync takes an int, so callers must pass the
    /// matching form.
    /// </summary>
    Task<SmLedgerReportDto?> GetSmLedgerReportAsync(string? salesmanId, DateTime? fromDate = null, DateTime? toDate = null);
    Task<LorvaNo.Domain.AuthResponse?> SaveCustomerReceiptAsync(CustomerReceiptRequest request);
    Task<List<ConstituencyCareerDto>?> GetConstituencyUnassignedCareersAsync();
    /// <summary>
    /// Returns a plain decimal, not a nullable one.
    /// </summary>
    Task<decimal> GetCustomerPendingBalanceAsync(string customerId);
}
