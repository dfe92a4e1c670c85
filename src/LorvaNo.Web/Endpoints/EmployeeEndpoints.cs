/*
 * Registers the employee portal service and exposes it under /api/employee to users in the
 * Employee or Admin role, so the app reaches the same portal logic as the web pages. Each route
 * binds its filters from the query string or a JSON body and passes them straight to
 * IEmployeePortalService, returning its result as JSON.
 */
using LorvaNo.Domain;
using LorvaNo.SharedUI.Services;
using LorvaNo.Web.Services;
using Microsoft.AspNetCore.Authorization;

namespace LorvaNo.Web.Endpoints;

public static class EmployeeEndpoints
{
    public static void AddEmployeeServices(this IServiceCollection services)
    {
        // Scoped, so one instance serves all calls made within a single request.
        services.AddScoped<IEmployeePortalService, EmployeePortalService>();
    }

    /// <summary>
    /// The paths ApiEmployeePortalService and ApiService call, each a thin call into the same
    /// portal service the pages use, for the signed-in employee.
    /// </summary>
    public static void MapEmployeeEndpoints(this IEndpointRouteBuilder app)
    {
        // The role list is comma separated, so a user in either role passes, and the requirement
        // applies to every route in the group.
        var api = app.MapGroup("/api/employee").RequireAuthorization(new AuthorizeAttribute { Roles = "Employee,Admin" });

        api.MapGet("/dashboard", (IEmployeePortalService portal) => portal.GetDashboardAsync());
        api.MapGet("/profile", (IEmployeePortalService portal) => portal.GetProfileAsync());
        // The service's bool becomes a bodiless 200 or 400, so the client learns only whether the
        // update succeeded.
        api.MapPut("/bank-details", async (UpdateBankDetailsRequest request, IEmployeePortalService portal) =>
            await portal.UpdateBankDetailsAsync(request) ? Results.Ok() : Results.BadRequest());

        // The optional dates bind from the query string; omitted ones arrive as null and are
        // passed on unchanged.
        api.MapGet("/ledger", (DateTime? fromDate, DateTime? toDate, IEmployeePortalService portal) =>
            portal.GetLedgerReportAsync(fromDate, toDate));
        api.MapGet("/ledger/full", (DateTime? fromDate, DateTime? toDate, string? tranType, IEmployeePortalService portal) =>
            portal.GetFullLedgerReportAsync(fromDate, toDate, tranType));

        api.MapGet("/customers", (string? search, IEmployeePortalService portal) => portal.GetCustomersAsync(search));
        api.MapGet("/customers/detailed", (DateTime? fromDate, DateTime? toDate, string? status, string? customerType, string? search,
            IEmployeePortalService portal) => portal.GetDetailedCustomersAsync(fromDate, toDate, status, customerType, search));
        api.MapGet("/customers/{customerId}/pending-balance", (string customerId, IEmployeePortalService portal) =>
            portal.GetCustomerPendingBalanceAsync(customerId));

        api.MapGet("/salesmen", (string? search, IEmployeePortalService portal) => portal.GetSalesmenAsync(search));
        api.MapPost("/salesmen", (SaveSalesmanRequest request, IEmployeePortalService portal) => portal.SaveSalesmanAsync(request));
        // This route binds the salesman id as a nullable int, so a non-numeric value is rejected
        // before the service runs, while the report route below takes it as a string.
        api.MapGet("/sm-ledger", (int? salesmanId, DateTime? fromDate, DateTime? toDate, IEmployeePortalService portal) =>
            portal.GetSmLedgerAsync(salesmanId, fromDate, toDate));
        api.MapGet("/sm-ledger/report", (string? salesmanId, DateTime? fromDate, DateTime? toDate, IEmployeePortalService portal) =>
            portal.GetSmLedgerReportAsync(salesmanId, fromDate, toDate));

        api.MapGet("/receipts", (IEmployeePortalService portal) => portal.GetCustomerReceiptsAsync());
        // Returns the service's reply as it is, while /receipts/add below takes a single receipt
        // and reduces the result to 200 or 400.
        api.MapPost("/receipts", (CustomerReceiptRequest request, IEmployeePortalService portal) => portal.SaveCustomerReceiptAsync(request));
        api.MapPost("/receipts/add", async (CustomerReceiptDto receipt, IEmployeePortalService portal) =>
            await portal.AddReceiptAsync(receipt) ? Results.Ok() : Results.BadRequest());

        api.MapGet("/constituency-careers", (IEmployeePortalService portal) => portal.GetConstituencyUnassignedCareersAsync());
    }
}
