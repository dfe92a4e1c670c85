/*
 * Registers the team lead portal service and exposes its reports and career edits as routes under
 * /api/teamlead, all behind a role check set once on the group. Each handler binds optional
 * filters from the query string and passes them unchanged to TeamLeadPortalService. Null results
 * become 404. Boolean results from updates and deletes become 200, or 400 and 404 respectively.
 */
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.SharedUI.Services;
using LorvaNo.Web.Services;
using Microsoft.AspNetCore.Authorization;

namespace LorvaNo.Web.Endpoints;

public static class TeamLeadEndpoints
{
    public static void AddTeamLeadServices(this IServiceCollection services)
    {
        // The concrete service is registered per scope, and the interface resolves to that same
        // instance, so code asking for either type shares one object within a request.
        services.AddScoped<TeamLeadPortalService>();
        services.AddScoped<ITeamLeadPortalService>(sp => sp.GetRequiredService<TeamLeadPortalService>());
    }

    /// <summary>
    /// The paths ApiService's team lead members call, each a call into TeamLeadPortalService.
    /// </summary>
    public static void MapTeamLeadEndpoints(this IEndpointRouteBuilder app)
    {
        // The roles are comma separated, so a user in either role passes, and the requirement
        // applies to every route mapped on this group.
        var api = app.MapGroup("/api/teamlead").RequireAuthorization(new AuthorizeAttribute { Roles = "TeamLead,Admin" });

        // The portal's dashboard is reshaped into FullTeamLeadDashboardDto with its five figures;
        // a null dashboard gives 404.
        api.MapGet("/dashboard", async (TeamLeadPortalService portal) =>
            await portal.GetDashboardAsync() is { } d
                ? Results.Ok(new FullTeamLeadDashboardDto(d.UserName, d.AllocatedConstituencyCount, d.TotalUserCount, d.TotalOrdersCount, d.MonthlyRevenue))
                : Results.NotFound());

        // Reuses the detailed query with the "all" preset and only the district filter, then
        // projects each entry to ConstituencyDto; the null-forgiving operator means a null result
        // throws here rather than returning 404.
        api.MapGet("/constituencies", async (int? districtId, TeamLeadPortalService portal) =>
            (await portal.GetDetailedConstituenciesAsync("all", districtId: districtId))!.Constituencies
                .Select(c => new ConstituencyDto(c.Id, c.Name, c.DistrictName, c.StateName, c.IsOccupaid)).ToList());

        api.MapGet("/profile", async (TeamLeadPortalService portal) =>
            await portal.GetProfileDetailsAsync() is { } p ? Results.Ok(p) : Results.NotFound());

        api.MapGet("/constituencies/detailed", (string? datePreset, DateTime? fromDate, DateTime? toDate, int? districtId, string? search,
            TeamLeadPortalService portal) => portal.GetDetailedConstituenciesAsync(datePreset, fromDate, toDate, districtId, search));

        api.MapGet("/product-orders", (string? preset, DateTime? fromDate, DateTime? toDate, int? districtId, int? employeeId, int? productId,
            string? search, int? constituencyId, TeamLeadPortalService portal) =>
            portal.GetProductOrdersAsync(preset, fromDate, toDate, districtId, employeeId, productId, search, constituencyId));

        api.MapGet("/sales-report", (string? preset, DateTime? fromDate, DateTime? toDate, int? productId, int? districtId, int? constituencyId,
            string? search, TeamLeadPortalService portal) =>
            portal.GetSalesReportAsync(preset, fromDate, toDate, productId, districtId, constituencyId, search));

        api.MapGet("/careers", (string? filterStatus, string? search, TeamLeadPortalService portal) =>
            portal.GetTeamLeadCareersAsync(filterStatus, search));

        api.MapGet("/careers/{id:int}", async (int id, TeamLeadPortalService portal) =>
            await portal.GetTeamLeadCareerByIdAsync(id) is { } c ? Results.Ok(c) : Results.NotFound());

        // The body binds directly to a Career entity; a false result from the portal becomes 400.
        api.MapPut("/careers", async (Career career, TeamLeadPortalService portal) =>
            await portal.UpdateTeamLeadCareerAsync(career) ? Results.Ok() : Results.BadRequest());

        // A false result from the portal becomes 404.
        api.MapDelete("/careers/{id:int}", async (int id, TeamLeadPortalService portal) =>
            await portal.DeleteTeamLeadCareerAsync(id) ? Results.Ok() : Results.NotFound());
    }
}
