/*
 * Integration tests that check a team lead's reports and career screens only cover sales and staff
 * in the lead's own constituencies. TeamLeadData seeds a shared set of careers and orders once per
 * database, and each test class shares one WebFactory through xUnit's class fixture. The tests
 * read the JSON API with a bearer client. They drive the Blazor edit page through bUnit, using the
 * server's own services. Each class gets its own fixture, so TeamLeadCareerTests, which changes
 * data, runs on a separate database file.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Claims;
using Bunit;
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;
using LorvaNo.Infrastructure.Data;
using LorvaNo.SharedUI.Pages.TeamLead;
using LorvaNo.SharedUI.Services;
using LorvaNo.Web.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using static LorvaNo.Tests.WebFactoryExtensions;

namespace LorvaNo.Tests;

/// <summary>
/// The seeded team lead holds constituencies 31-39 (district 4), 62 (district 7) and 100; Chitra's
/// constituency 1 is someone else's.
/// </summary>
public abstract class TeamLeadData : IClassFixture<WebFactory>
{
    protected readonly WebFactory factory;
    /// <summary>
    /// Orders dated LongAgo fall outside any this-year or this-month window. Orders dated Today
    /// fall inside it.
    /// </summary>
    protected static readonly DateTime Today = DateTime.UtcNow, LongAgo = DateTime.UtcNow.AddYears(-2);

    protected TeamLeadData(WebFactory factory)
    {
        this.factory = factory;
        // Construction blocks on the async seeding because xUnit constructors cannot await. Every
        // test instance runs this, so the AnyAsync guard keeps rows from being added twice to the
        // same database.
        factory.InScopeAsync(async sp =>
        {
            var db = factory.Db(sp);
            if (await db.Career.AnyAsync()) return;
            // Devi sits in the lead's district 4 but is inactive and has no discount code. Chitra
            // is active but in constituency 1, outside the lead's area.
            db.Career.AddRange(Career("Asha", 4, 31, "ASHA1", true), Career("Binu", 7, 62, "BINU2", true),
                Career("Chitra", 1, 1, "CHIT3", true), Career("Devi", 4, 33, null, false));
            // Orders attach to employees only through DiscountCode. Only Asha's first order spends
            // coins (10), and Asha's Pending order is the one expected to drop out of the figures.
            db.Orders.AddRange(Order("ASHA1", OrderStatus.Paid, Today, 1, 499, 100, 10), Order("ASHA1", OrderStatus.Completed, LongAgo, 2, 299, 50, 0),
                Order("ASHA1", OrderStatus.Pending, Today, 1, 499, 100, 0), Order("BINU2", OrderStatus.Paid, Today, 3, 199, 50, 0),
                Order("CHIT3", OrderStatus.Paid, Today, 1, 499, 100, 0));
            await db.SaveChangesAsync();
        }).GetAwaiter().GetResult();
    }

    /// <summary>
    /// The phone number varies only by name length, so "Asha" and "Binu" both get "984700004".
    /// </summary>
    private static Career Career(string name, int district, int constituency, string? code, bool active) => new()
    {
        Name = name, Email = $"{name.ToLower()}@tl.example", PhoneNo = "98470000" + name.Length, StateId = 32, DistrictId = district,
        AssemblyConstituencyId = constituency, DiscountCode = code, IsActive = active, AppliedFor = "Sales"
    };

    /// <summary>
    /// The order number is "ORD-" plus the first 8 hex digits of a new GUID, 12 characters in all.
    /// PayableAmount is the total less the coins spent, so 499 with 10 coins gives 489.
    /// </summary>
    private static Order Order(string code, OrderStatus status, DateTime at, int product, decimal total, decimal commission, decimal coins) => new()
    {
        OrderNumber = $"ORD-{Guid.NewGuid():N}"[..12], DiscountCode = code, Status = status, CreatedAt = at, ProductId = product,
        Price = total, TotalAmount = total, PayableAmount = total - coins, CommissionAmount = commission, CoinDiscount = coins, EndUserEmail = "buyer@shop.example"
    };

    /// <summary>
    /// A new bearer client logs in on every call, so each request carries a freshly issued token
    /// for the seeded team lead.
    /// </summary>
    protected async Task<T> GetAsync<T>(string path) =>
        (await (await factory.BearerClientAsync(TeamLeadEmail, TeamLeadPassword)).GetFromJsonAsync<T>(path))!;
}

public class TeamLeadTests(WebFactory factory) : TeamLeadData(factory)
{
    [Fact]
    public async Task Orders_count_only_when_sold_through_an_employee_of_the_leads_constituencies()
    {
        // Three orders remain: Asha's Paid and Completed ones and Binu's Paid one. Asha's Pending
        // order and Chitra's order are left out.
        var report = await GetAsync<TeamLeadProductOrdersReportDto>("/api/teamlead/product-orders");
        Assert.Equal(new[] { "Asha", "Asha", "Binu" }, report.Orders.Select(o => o.EmployeeName).Order());
        Assert.Equal(499 + 299 + 199, report.TotalRateAmount);

        var dashboard = await GetAsync<FullTeamLeadDashboardDto>("/api/teamlead/dashboard");
        // 11 constituencies is 9 (31-39) plus 62 and 100. The user count is 2 because inactive,
        // code-less Devi is not counted.
        Assert.Equal((11, 2, 3), (dashboard.AllocatedConstituencyCount, dashboard.TotalUserCount, dashboard.TotalOrderCount));
        // Monthly revenue drops the two-year-old 299 order, leaving 499 + 199 = 698.
        Assert.Equal(499 + 199, dashboard.MonthlyRevenue);
    }

    [Fact]
    public async Task A_date_preset_limits_the_figures_unless_dates_are_given()
    {
        var all = await GetAsync<TeamLeadSalesReportDto>("/api/teamlead/sales-report?preset=all");
        // Asha earns 100 + 50 = 150 in commission and spends 10 coins, giving a balance of 140.
        // Binu earns and keeps 50.
        Assert.Equal(new[] { ("Asha", 2, 150m, 10m, 140m), ("Binu", 1, 50m, 0m, 50m) },
            all.Rows.Select(r => (r.EmployeeName, r.Quantity, r.EarnedTotalCoinDiscount, r.SpendCoinDiscount, r.BalanceCoinDiscount)));

        var year = await GetAsync<TeamLeadSalesReportDto>("/api/teamlead/sales-report?preset=year");
        // The year preset keeps only the two orders dated Today.
        Assert.Equal(2, year.TotalQuantity);

        var day = LongAgo.ToString("yyyy-MM-dd");
        // Explicit from and to dates on the long-ago day narrow even the "all" preset to that
        // single 299 order.
        var orders = await GetAsync<TeamLeadProductOrdersReportDto>($"/api/teamlead/product-orders?preset=all&fromDate={day}&toDate={day}");
        Assert.Equal(299, Assert.Single(orders.Orders).Rate);
    }

    [Fact]
    public async Task The_district_filter_narrows_rows_and_zero_means_all()
    {
        // districtId=0 returns all 11 allocated constituencies rather than matching a district
        // numbered zero.
        var all = await GetAsync<TeamLeadConstituenciesReportDto>("/api/teamlead/constituencies/detailed?districtId=0");
        Assert.Equal(11, all.Constituencies.Count);
        var alappuzha = await GetAsync<TeamLeadConstituenciesReportDto>("/api/teamlead/constituencies/detailed?districtId=4");
        Assert.Equal(9, alappuzha.Constituencies.Count);
        var aroor = Assert.Single(alappuzha.Constituencies, c => c.AssignedEmployees.Any());
        // Only constituency 31 lists an employee: Asha, with 2 sales totalling 499 + 299 = 798.
        // Devi's constituency 33 shows none.
        Assert.Equal(("Aroor", 2, 798m), (aroor.Name, aroor.AssignedEmployees[0].SalesCount, aroor.AssignedEmployees[0].TotalSales));

        var sales = await GetAsync<TeamLeadSalesReportDto>("/api/teamlead/sales-report?districtId=7");
        Assert.Equal("Binu", Assert.Single(sales.Rows).EmployeeName);
        Assert.Equal(9, (await GetAsync<List<ConstituencyDto>>("/api/teamlead/constituencies?districtId=4")).Count);
    }

    [Fact]
    public async Task The_edit_page_leaves_an_inactive_application_unplaced_and_a_new_state_clears_the_lower_choices()
    {
        // The form's required fields, which the seeded application lacks.
        await factory.InScopeAsync(sp => factory.Db(sp).Career.Where(c => c.Name == "Devi").ExecuteUpdateAsync(c => c.SetProperty(x => x.Gender, "Female")
            .SetProperty(x => x.EducationalQualification, "BA").SetProperty(x => x.ProfossionalQualification, "-").SetProperty(x => x.Experience, "-").SetProperty(x => x.Address, "Aroor")));
        var devi = await factory.InScopeAsync(sp => factory.Db(sp).Career.AsNoTracking().SingleAsync(c => c.Name == "Devi"));
        // The lead's identity user id becomes the NameIdentifier claim, which the portal service
        // reads through the authentication state.
        var lead = await factory.InScopeAsync(async sp => (await sp.GetRequiredService<UserManager<ApplicationUser>>().FindByEmailAsync(TeamLeadEmail))!.Id);
        using var scope = factory.Services.CreateScope();
        await using var pages = Pages(scope.ServiceProvider);
        var auth = pages.AddAuthorization();
        auth.SetAuthorized(TeamLeadEmail);
        auth.SetClaims(new Claim(ClaimTypes.NameIdentifier, lead));
        // The portal service is built from the server scope's services but with bUnit's
        // AuthenticationStateProvider, so it sees the fake signed-in lead instead of an anonymous
        // request.
        pages.Services.AddSingleton<ITeamLeadPortalService>(sp =>
            ActivatorUtilities.CreateInstance<TeamLeadPortalService>(scope.ServiceProvider, sp.GetRequiredService<AuthenticationStateProvider>()));

        var page = pages.Render<EditCareer>(p => p.Add(x => x.Id, devi.Id));
        // Submitting Devi unchanged must reach the details page while leaving constituency 33
        // unoccupied, because she stays inactive.
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains("/teamlead/careers/details/", pages.Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().Uri));
        Assert.False(await factory.InScopeAsync(sp => factory.Db(sp).AssemblyConstituencies.Where(a => a.Id == 33).Select(a => a.IsOccupaid).SingleAsync()));

        page = pages.Render<EditCareer>(p => p.Add(x => x.Id, devi.Id));
        // Ticking the checkbox and then clearing the first (state) select must reset every later
        // select to an empty value.
        page.Find("input[type=checkbox]").Change(true);
        page.FindAll("select")[0].Change("");
        Assert.All(page.FindAll("select").Skip(1), s => Assert.Equal("", s.GetAttribute("value") ?? ""));
    }

}

/// <summary>
/// On a database of its own, as it activates a career.
/// </summary>
public class TeamLeadCareerTests(WebFactory factory) : TeamLeadData(factory)
{
    [Fact]
    public async Task Careers_outside_the_leads_constituencies_are_neither_shown_nor_changed()
    {
        var client = await factory.BearerClientAsync(TeamLeadEmail, TeamLeadPassword);
        // The career list holds only the three applications inside the lead's constituencies.
        // Chitra is missing.
        var careers = (await client.GetFromJsonAsync<List<Career>>("/api/teamlead/careers"))!;
        Assert.Equal(new[] { "Asha", "Binu", "Devi" }, careers.Select(c => c.Name).Order());
        var chitra = await factory.InScopeAsync(sp => factory.Db(sp).Career.SingleAsync(c => c.Name == "Chitra"));

        // Out-of-area careers answer 404 rather than 403 for both read and delete.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/teamlead/careers/{chitra.Id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"/api/teamlead/careers/{chitra.Id}")).StatusCode);
        chitra.IsActive = false;
        // An update to an out-of-area career is refused with 400. The check further down confirms
        // Chitra is still active afterwards.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync("/api/teamlead/careers", chitra)).StatusCode);

        var devi = careers.Single(c => c.Name == "Devi");
        (devi.IsActive, devi.DiscountCode, devi.EmployeeUserName, devi.EmployeePassword) = (true, "DEVI4", devi.Email, "1234@devi#4");
        // Activating Devi with a code and login details creates an Employee account.
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync("/api/teamlead/careers", devi)).StatusCode);

        await factory.InScopeAsync(async sp =>
        {
            Assert.True((await factory.Db(sp).Career.SingleAsync(c => c.Name == "Chitra")).IsActive);
            var users = sp.GetRequiredService<UserManager<ApplicationUser>>();
            var login = await users.FindByNameAsync(devi.Email);
            Assert.True(await users.IsInRoleAsync(login!, "Employee") && await users.CheckPasswordAsync(login!, "1234@devi#4"));
            // Both values must be null for this to pass. The password is kept neither on the
            // identity user's PWord nor on the career row.
            Assert.Null(login!.PWord ?? (await factory.Db(sp).Career.SingleAsync(c => c.Name == "Devi")).EmployeePassword);
        });
        // The cookie-signed-in HTML page must show the newly assigned code.
        var page = await (await factory.SignedInClientAsync(TeamLeadEmail, TeamLeadPassword)).GetStringAsync($"/teamlead/careers/details/{devi.Id}");
        Assert.Contains("DEVI4", page);
    }
}
