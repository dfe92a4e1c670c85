/*
 * Adapts the team-lead portal interface onto ApiService calls and reshapes what comes back into
 * the portal's DTOs. Dashboard and profile results are rebuilt field by field, and the
 * constituency list is padded with empty and zero fields. The report and career methods pass their
 * arguments straight through and return the API's result unchanged. The injected ApiService is the
 * only state held.
 */
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;

namespace LorvaNo.SharedUI.Services;

public class ApiTeamLeadPortalService : ITeamLeadPortalService
{
    private readonly ApiService _apiService;

    public ApiTeamLeadPortalService(ApiService apiService)
    {
        _apiService = apiService;
    }

    public async Task<TeamLeadDashboardData?> GetDashboardAsync()
    {
        var data = await _apiService.GetTeamLeadDashboardFullAsync();
        // When the API gives back null, a placeholder named "TeamLeader" with all four figures at
        // zero is returned, so this method never returns null.
        if (data == null) return new TeamLeadDashboardData("TeamLeader", 0, 0, 0, 0);
        
        return new TeamLeadDashboardData(
            data.UserName,
            data.AllocatedConstituencyCount,
            data.TotalUserCount,
            data.TotalOrdersCount,
            data.MonthlyRevenue
        );
    }

    /// <summary>
    /// The district is sent; the dates are not, as they change only figures this list leaves at
    /// zero.
    /// </summary>
    public async Task<List<ConstituencyViewDto>> GetConstituenciesAsync(
        int? districtId = null, DateTime? fromDate = null, DateTime? toDate = null)
    {
        var constituencies = await _apiService.GetTeamLeadConstituenciesAsync(districtId);
        var result = new List<ConstituencyViewDto>();
        // Each constituency keeps its Id and Name, and a null district name becomes an empty
        // string. The other text field is left empty, the employee list is new and empty, and the
        // numeric fields are zero.
        foreach(var c in constituencies)
        {
            result.Add(new ConstituencyViewDto(
                c.Id, c.Name, c.DistrictName ?? "", "", 0, new List<EmployeeSummaryDto>(), 0, 0, 0
            ));
        }
        return result;
    }

    public async Task<TeamLeadProfileDto?> GetProfileAsync()
    {
        var p = await _apiService.GetTeamLeadProfileAsync();
        // Unlike the dashboard, a missing profile is passed on as null.
        if (p == null) return null;
        // The trailing list of strings is always built empty here.
        return new TeamLeadProfileDto(p.Id, p.UserName, p.Email, p.PhoneNumber, new List<string>());
    }

    public async Task<bool> ChangePasswordAsync(string currentPassword, string newPassword)
    {
        var resp = await _apiService.ChangePasswordAsync(currentPassword, newPassword);
        // A null response counts as failure, so false covers both a refused change and no answer
        // at all.
        return resp != null && resp.Succeeded;
    }

    public async Task<TeamLeadConstituenciesReportDto?> GetDetailedConstituenciesAsync(
        string? datePreset = null, DateTime? fromDate = null, DateTime? toDate = null,
        int? districtId = null, string? search = null)
    {
        return await _apiService.GetTeamLeadConstituenciesDetailedAsync(datePreset, fromDate, toDate, districtId, search);
    }

    public async Task<TeamLeadProductOrdersReportDto?> GetProductOrdersAsync(
        string? preset = null, DateTime? fromDate = null, DateTime? toDate = null,
        int? districtId = null, int? employeeId = null, int? productId = null, string? search = null, int? constituencyId = null)
    {
        // The arguments go through in the order the parameters are declared, including
        // constituencyId last.
        return await _apiService.GetTeamLeadProductOrdersAsync(preset, fromDate, toDate, districtId, employeeId, productId, search, constituencyId);
    }

    public async Task<List<Career>> GetTeamLeadCareersAsync(string? filterStatus = null, string? search = null)
    {
        return await _apiService.GetTeamLeadCareersAsync(filterStatus, search);
    }

    public async Task<Career?> GetTeamLeadCareerByIdAsync(int id)
    {
        return await _apiService.GetTeamLeadCareerByIdAsync(id);
    }

    public async Task<bool> UpdateTeamLeadCareerAsync(Career career)
    {
        // Whatever the API reports is returned as is, with no local check of the career.
        return await _apiService.UpdateTeamLeadCareerAsync(career);
    }

    public async Task<bool> DeleteTeamLeadCareerAsync(int id)
    {
        return await _apiService.DeleteTeamLeadCareerAsync(id);
    }

    public async Task<TeamLeadSalesReportDto?> GetSalesReportAsync(
        string? preset = null, DateTime? fromDate = null, DateTime? toDate = null,
        int? productId = null, int? districtId = null, int? constituencyId = null, string? search = null)
    {
        // Here productId comes before districtId, matching this method's own parameter order,
        // unlike the product-orders call.
        return await _apiService.GetTeamLeadSalesReportAsync(preset, fromDate, toDate, productId, districtId, constituencyId, search);
    }
} 
