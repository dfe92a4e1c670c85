using LorvaNo.Domain;
using LorvaNo.Domain.Entities;

namespace LorvaNo.SharedUI.Services;

/// <summary>
/// Service interface for Team Lead Portal operations
/// </summary>
public interface ITeamLeadPortalService
{
    /// <summary>
    /// Returns null when no dashboard data comes back, and callers must handle that.
    /// </summary>
    Task<TeamLeadDashboardData?> GetDashboardAsync();
    
    /// <summary>
    /// Get constituencies with filters for Team Lead portal
    /// </summary>
    Task<List<ConstituencyViewDto>?> GetConstituenciesAsync(
        int? districtId = null,
        DateTime? fromDate = null,
        DateTime? toDate = null);
    
    /// <summary>
    /// Profile and password calls match the employee portal's signatures.
    /// </summary>
    Task<TeamLeadProfileDto?> GetProfileAsync();
    Task<bool> ChangePasswordAsync(string currentPassword, string newPassword);
    
    // ========== DETAILED CONSTITUENCIES REPORT ==========
    
    /// <summary>
    /// Get detailed constituencies report with filters
    /// </summary>
    Task<TeamLeadConstituenciesReportDto?> GetDetailedConstituenciesAsync(
        string? datePreset = null,
        DateTime? fromDate = null,
        DateTime? toDate = null,
        int? districtId = null,
        string? search = null);
    
    // ========== PRODUCT-WISE ORDERS REPORT ==========
    
    /// <summary>
    /// Get product-wise orders detailed report with filters
    /// </summary>
    Task<TeamLeadProductOrdersReportDto?> GetProductOrdersAsync(
        string? preset = null,
        DateTime? fromDate = null,
        DateTime? toDate = null,
        int? districtId = null,
        int? employeeId = null,
        int? productId = null,
        string? search = null,
        int? constituencyId = null);
    /// <summary>
    /// Career operations for team leads. Reads return nullable results, and update and delete
    /// report success as a bool.
    /// </summary>
    Task<List<Career>?> GetTeamLeadCareersAsync(string? filterStatus = null, string? search = null);
    Task<Career?> GetTeamLeadCareerByIdAsync(int id);
    Task<bool> UpdateTeamLeadCareerAsync(Career career);
    Task<bool> DeleteTeamLeadCareerAsync(int id);
    /// <summary>
    /// Like the other reports, it takes a preset alongside explicit from and to dates, and every
    /// filter is optional.
    /// </summary>
    Task<TeamLeadSalesReportDto?> GetSalesReportAsync(string? preset = null, DateTime? fromDate = null, DateTime? toDate = null, int? productId = null, int? districtId = null, int? constituencyId = null, string? search = null);
}
