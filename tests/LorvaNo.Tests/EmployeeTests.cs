/*
 * Seeds per-test data directly through UserManager and the DbContext, then checks the employee
 * API's answers through a bearer client signed in as that test's own employee. EmployeeAsync
 * creates a login in the Employee role plus an active Career tied to it, carrying a discount code
 * and 750 coins. CustomerAsync creates password-less customers whose ReferralCode links them to a
 * code, and AddAsync saves ledger entries, orders or careers in one scope. All tests share one
 * WebFactory and database, so each uses distinct codes and emails, and assertions count only rows
 * reachable from its own code. Lower-case codes in the data still count toward an upper-case
 * career code.
 */
using System.Net;
using System.Net.Http.Json;
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;
using LorvaNo.Infrastructure.Data;
using LorvaNo.SharedUI.Services;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using static LorvaNo.Tests.WebFactoryExtensions;

namespace LorvaNo.Tests;

/// <summary>
/// The employee portal through the app's API, which calls the portal service the pages use.
/// Each test makes its own employee (a login with a career and discount code).
/// </summary>
public class EmployeeTests(WebFactory factory) : IClassFixture<WebFactory>
{
    /// <summary>
    /// The email is derived from the lower-cased code, so every call needs a code no other test
    /// uses; constituencyId defaults to 1.
    /// </summary>
    private async Task<(HttpClient Api, string UserId)> EmployeeAsync(string code, int constituencyId = 1)
    {
        var email = $"{code.ToLower()}@staff.example";
        var userId = await factory.InScopeAsync(async sp =>
        {
            var users = sp.GetRequiredService<UserManager<ApplicationUser>>();
            var user = new ApplicationUser { UserName = email, Email = email, CustomerName = "Staff " + code, IsActive = true };
            await users.CreateAsync(user, "staff-pass");
            await users.AddToRoleAsync(user, "Employee");
            // The career is linked through ApplicationUserId. The bank-details test shows that an
            // employee login without a career gets a BadRequest from the portal.
            factory.Db(sp).Career.Add(Career("Staff " + code, email, constituencyId, c =>
            {
                c.IsActive = true; c.DiscountCode = code; c.CoinBalance = 750; c.ApplicationUserId = user.Id;
            }));
            await factory.Db(sp).SaveChangesAsync();
            return user.Id;
        });
        return (await factory.BearerClientAsync(email, "staff-pass"), userId);
    }

    /// <summary>
    /// Fills every field the Career entity is given here. The optional set action runs after the
    /// defaults, so it can override any of them.
    /// </summary>
    private static Career Career(string name, string email, int constituencyId, Action<Career>? set = null)
    {
        var career = new Career
        {
            Name = name, Email = email, PhoneNo = "9000000000", Gender = "F", AppliedFor = "Sales", EducationalQualification = "BA",
            ProfossionalQualification = "-", Experience = "2 years", Address = "Main Road", StateId = 32, DistrictId = 1,
            AssemblyConstituencyId = constituencyId, DateOfBirth = new DateTime(1990, 1, 1)
        };
        set?.Invoke(career);
        return career;
    }

    /// <summary>
    /// Creates the user without a password, so this customer can't sign in. CustomerName is the
    /// part of the email before '@', which the reports return as the customer's name.
    /// </summary>
    private Task<string> CustomerAsync(string email, string? referralCode, string type) => factory.InScopeAsync(async sp =>
    {
        var user = new ApplicationUser { UserName = email, Email = email, CustomerName = email.Split('@')[0], PhoneNumber = "9111111111", CustomerType = type, ReferralCode = referralCode };
        await sp.GetRequiredService<UserManager<ApplicationUser>>().CreateAsync(user);
        return user.Id;
    });

    private Task AddAsync(params object[] rows) => factory.InScopeAsync(async sp =>
    {
        factory.Db(sp).AddRange(rows);
        await factory.Db(sp).SaveChangesAsync();
    });

    /// <summary>
    /// Each entry's Narration equals its type and its TranCode is "T"; the date defaults to now.
    /// </summary>
    private static LedgerLog Entry(string type, decimal amount, string? userId, string? code, DateTime? date = null) =>
        new() { TranCode = "T", TranType = type, Amount = amount, ApplicationUserId = userId, DiscCode = code, TranDate = date ?? DateTime.UtcNow, Narration = type };

    private static Order Sale(string? userId, string code, OrderStatus status, decimal commission, DateTime date) =>
        new() { UserId = userId, ProductId = 1, DiscountCode = code, Status = status, CommissionAmount = commission, CreatedAt = date, LicenseType = "Lifetime" };

    [Fact]
    public async Task Ledger_report_sums_credits_and_debits_of_the_employees_entries_and_the_dashboard_splits_the_debits()
    {
        var (api, userId) = await EmployeeAsync("LEDG101");
        var salesman = await CustomerAsync("ledger-sm@shop.example", "LEDG101", "Salesman");
        // Entries for this test: -100 coin and -50 commission (the latter with the code in lower
        // case) to the salesman, a -200 payout for the employee dated 40 days ago, a -300 receipt,
        // and a -999 entry under another code that must be left out.
        await AddAsync(
            Entry("CoinDiscount", -100, salesman, "LEDG101"),
            Entry("CommissionDiscount", -50, salesman, "ledg101"),
            Entry("Payout", -200, userId, null, DateTime.UtcNow.AddDays(-40)),
            Entry("Customer Receipt", -300, salesman, "LEDG101"),
            Entry("CoinDiscount", -999, salesman, "OTHER1"));

        var report = await api.GetFromJsonAsync<LedgerReportDto>("/api/employee/ledger/full");
        // Worked totals: debit 100 + 50 + 200 = 350, and credit 300 from the Customer Receipt
        // line. The -999 entry is excluded, giving 4 rows, and the coin balance of 750 comes from
        // the career.
        Assert.Equal((300m, 350m, 750m, 4), (report!.TotalCredit, report.TotalDebit, report.CoinBalance, report.Transactions.Count));
        // Every line except the payout names the salesman, taken from the customer's name.
        Assert.All(report.Transactions.Where(t => t.TranType != "Payout"), t => Assert.Equal("ledger-sm", t.Particulars));

        // The debit filter over the last seven days drops the 40-day-old payout and the receipt
        // credit, leaving 100 + 50 = 150 over 2 rows.
        var debits = await api.GetFromJsonAsync<LedgerReportDto>($"/api/employee/ledger/full?tranType=debit&fromDate={DateTime.UtcNow.AddDays(-7):yyyy-MM-dd}");
        Assert.Equal((0m, 150m, 2), (debits!.TotalCredit, debits.TotalDebit, debits.Transactions.Count));

        var dashboard = await api.GetFromJsonAsync<FullEmployeeDashboardDto>("/api/employee/dashboard");
        // The dashboard splits the debits into 100 coin and 50 commission, with a total of 150;
        // the 200 payout is not part of it.
        Assert.Equal((750m, 100m, 50m, 150m), (dashboard!.CoinBalance, dashboard.CoinBalanceDebit, dashboard.CommissionDebit, dashboard.TotalDebit));
    }

    [Fact]
    public async Task Receipt_settles_the_customers_open_entries_numbers_per_employee_and_an_edit_settles_them_again()
    {
        var (api, _) = await EmployeeAsync("RCPT202");
        var salesman = await CustomerAsync("receipt-sm@shop.example", "RCPT202", "Salesman");
        // stranger was referred by another code, so a receipt from this employee for them must be
        // refused.
        var stranger = await CustomerAsync("receipt-other@shop.example", "ELSE1", "Salesman");
        var coin = Entry("CoinDiscount", -100, salesman, "RCPT202");
        var commission = Entry("CommissionDiscount", -50, salesman, null);
        await AddAsync(coin, commission);
        // The pending balance is 100 + 50 = 150, including the commission entry that carries no
        // code, because both entries belong to the salesman.
        Assert.Equal(150m, await api.GetFromJsonAsync<decimal>($"/api/employee/customers/{salesman}/pending-balance"));

        // Id 0 creates a new receipt and a non-zero Id edits that one. TotalAmount is always
        // received plus discount.
        async Task<AuthResponse> Save(int id, string customer, decimal received, decimal disc) =>
            (await (await api.PostAsJsonAsync("/api/employee/receipts",
                new CustomerReceiptRequest(id, 0, DateTime.UtcNow, customer, received, disc, received + disc, "cash"))).Content.ReadFromJsonAsync<AuthResponse>())!;

        // 140 + 10 = 150 covers both open entries, so the pending balance drops to 0 and the
        // salesman ledger shows 150 on each side.
        Assert.True((await Save(0, salesman, 140, 10)).Succeeded);
        Assert.Equal(0m, await api.GetFromJsonAsync<decimal>($"/api/employee/customers/{salesman}/pending-balance"));
        var ledger = await api.GetFromJsonAsync<SmLedgerReportDto>($"/api/employee/sm-ledger/report?salesmanId={salesman}");
        Assert.Equal((150m, 150m), (ledger!.TotalCredit, ledger.TotalDebit));
        // A second receipt of 20, with nothing left open, still succeeds and becomes voucher 2.
        Assert.True((await Save(0, salesman, 20, 0)).Succeeded);
        Assert.Equal("Please select a customer.", (await Save(0, "", 5, 0)).Message);
        // A customer referred by another code is refused, and neither refusal writes a header, as
        // the count of 2 below confirms.
        Assert.False((await Save(0, stranger, 5, 0)).Succeeded);

        var receipts = await api.GetFromJsonAsync<List<CustomerReceiptItemDto>>("/api/employee/receipts");
        // Receipts are listed with the highest number first, so receipts[1] is voucher 1.
        Assert.Equal(new[] { 2, 1 }, receipts!.Select(r => r.VoucherNo));
        var first = receipts[1];
        // Editing voucher 1 to 145 + 5 replaces its lines with -5 and -145 (sorted by TranType)
        // and settles the same entries again under its Id.
        Assert.True((await Save(first.Id, salesman, 145, 5)).Succeeded);

        await factory.InScopeAsync(async sp =>
        {
            var db = factory.Db(sp);
            Assert.All(db.LedgerLogs.Where(l => l.Id == coin.Id || l.Id == commission.Id).ToList(), l =>
            {
                Assert.True(l.IsSettiled);
                Assert.Equal($"Settled_{first.Id}", l.Narration);
            });
            var lines = db.LedgerLogs.Where(l => l.Narration == $"Receipt_{first.Id}").OrderBy(l => l.TranType).Select(l => l.Amount).ToList();
            Assert.Equal(new[] { -5m, -145m }, lines);
            // Two headers for the salesman: the edit changed voucher 1 in place rather than adding
            // a new one.
            Assert.Equal(2, db.voucherHdrs.Count(v => v.CustomerId == salesman));
            await Task.CompletedTask;
        });
        var (other, _) = await EmployeeAsync("RCPT303");
        // A second employee sees none of these receipts, so the list is scoped to the signed-in
        // employee.
        Assert.Empty((await other.GetFromJsonAsync<List<CustomerReceiptItemDto>>("/api/employee/receipts"))!);
    }

    [Fact]
    public async Task Salesman_save_creates_a_customer_login_under_the_employees_code_and_updates_it_by_email()
    {
        var (api, _) = await EmployeeAsync("SALE404");
        // This email is already taken by a Shop customer, so saving a salesman with it must fail.
        await CustomerAsync("taken@shop.example", null, "Shop");
        async Task<AuthResponse> Save(string email, string password, bool coin) =>
            (await (await api.PostAsJsonAsync("/api/employee/salesmen",
                new SaveSalesmanRequest("Ravi Seller", email, "9222222222", password, coin, false))).Content.ReadFromJsonAsync<AuthResponse>())!;

        // The first save creates a login that signs in with the Customer role.
        Assert.True((await Save("ravi-sm@shop.example", "ravi-pass", true)).Succeeded);
        var login = await factory.CreateClient().PostAsJsonAsync("/api/auth/login", new LoginModel { Email = "ravi-sm@shop.example", Password = "ravi-pass" });
        Assert.Equal("Customer", (await login.Content.ReadFromJsonAsync<AuthResponse>())!.Role);

        // Saving again with the same email and an empty password updates the existing salesman and
        // turns the coin right off.
        Assert.True((await Save("ravi-sm@shop.example", "", false)).Succeeded);
        // Signing in with the original password still works, because the update kept it.
        await factory.BearerClientAsync("ravi-sm@shop.example", "ravi-pass");
        // Single: the update didn't create a second salesman, and the DiscountCode is the
        // employee's own code.
        var salesman = Assert.Single((await api.GetFromJsonAsync<List<SalesmanDto>>("/api/employee/salesmen"))!);
        Assert.Equal(("Ravi Seller", "SALE404", false), (salesman.Name, salesman.DiscountCode, salesman.RightToApplyCoin));
        await factory.InScopeAsync(async sp =>
            Assert.Equal("Salesman", (await sp.GetRequiredService<UserManager<ApplicationUser>>().FindByIdAsync(salesman.Id))!.CustomerType));

        Assert.False((await Save("taken@shop.example", "x-pass", false)).Succeeded);
        // A new email with no password is refused, because a new login needs a password.
        Assert.False((await Save("new-sm@shop.example", "", false)).Succeeded);
    }

    [Fact]
    public async Task Customers_report_counts_sales_made_with_the_code_and_filters_by_status_type_search_and_dates()
    {
        var (api, _) = await EmployeeAsync("CUST505");
        // The referral code is in lower case and still counts toward CUST505.
        var shop = await CustomerAsync("anu-shop@shop.example", "cust505", "Shop");
        await CustomerAsync("bala-ind@shop.example", "CUST505", "Individual");
        await CustomerAsync("chitra@shop.example", "OTHER2", "Shop");
        var now = DateTime.UtcNow;
        // Sales for the shop: paid now for 100, completed a year ago for 40, pending for 500, and
        // a paid sale of 700 under another code.
        await AddAsync(
            Sale(shop, "CUST505", OrderStatus.Paid, 100, now),
            Sale(shop, "CUST505", OrderStatus.Completed, 40, now.AddYears(-1)),
            Sale(shop, "CUST505", OrderStatus.Pending, 500, now),
            Sale(shop, "ELSE9", OrderStatus.Paid, 700, now));

        async Task<List<DetailedCustomerDto>> Report(string query) =>
            (await api.GetFromJsonAsync<List<DetailedCustomerDto>>("/api/employee/customers/detailed" + query))!;

        var all = await Report("");
        // chitra was referred by another code and is left out of the report.
        Assert.Equal(new[] { "anu-shop", "bala-ind" }, all.Select(c => c.CustomerName));
        // Worked figures: the paid and completed sales count (2 sales, 100 + 40 = 140 commission).
        // Only the paid one falls in this month, while the pending sale and the ELSE9 sale are not
        // counted.
        Assert.Equal((true, 2, 1, 140m), (all[0].IsSold, all[0].TotalSoldCount, all[0].ThisMonthCount, all[0].TotalCommission));
        Assert.Equal("bala-ind", Assert.Single(await Report("?status=unsold")).CustomerName);
        Assert.Equal("anu-shop", Assert.Single(await Report("?status=sold&customerType=Shop")).CustomerName);
        // The search matches the upper-case term against the lower-case name.
        Assert.Equal("bala-ind", Assert.Single(await Report("?search=BALA")).CustomerName);
        // A fromDate five days back leaves only the 100 sale.
        Assert.Equal(100m, (await Report($"?fromDate={now.AddDays(-5):yyyy-MM-dd}"))[0].TotalCommission);

        var dashboard = await api.GetFromJsonAsync<FullEmployeeDashboardDto>("/api/employee/dashboard");
        // Figures for the month: one sale earning 100. Two customers were referred and one bought,
        // giving a 50 conversion rate.
        Assert.Equal((1, 100m, 2, 1, 50m), (dashboard!.MonthSalesCount, dashboard.MonthEarnings, dashboard.TotalReferredCount, dashboard.SoldCustomerCount, dashboard.ConversionRate));
    }

    [Fact]
    public async Task Bank_details_update_shows_in_the_profile_and_needs_a_career()
    {
        // Constituency 7 is used so the careers listing below covers only this test's applicants.
        var (api, _) = await EmployeeAsync("BANK606", constituencyId: 7);
        var response = await api.PutAsJsonAsync("/api/employee/bank-details", new UpdateBankDetailsRequest("State Bank", "Kochi", "SBIN0000001", "12345678"));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var profile = await api.GetFromJsonAsync<EmployeeProfileDto>("/api/employee/profile");
        Assert.Equal(("State Bank", "Kochi", "SBIN0000001", "12345678"), (profile!.BankName, profile.BranchName, profile.IfscCode, profile.BankAccountNumber));
        Assert.Equal("BANK606", profile.DiscountCode);

        // Two applicants in constituency 7; the second already has SelectedAssemblyConstituencyId
        // set.
        await AddAsync(Career("Unassigned Applicant", "applicant@mail.example", 7),
            Career("Assigned Applicant", "assigned@mail.example", 7, c => c.SelectedAssemblyConstituencyId = 7));
        var careers = await api.GetFromJsonAsync<List<ConstituencyCareerDto>>("/api/employee/constituency-careers");
        // Only the applicant without a selected constituency is listed. The employee's own career,
        // also in constituency 7, is not in the list either.
        Assert.Equal("Unassigned Applicant", Assert.Single(careers!).Name);

        // The seeded employee has no career, so the bank update returns 400 and the profile
        // serializes as a JSON null.
        var seeded = await factory.BearerClientAsync(EmployeeEmail, EmployeePassword);
        Assert.Equal(HttpStatusCode.BadRequest, (await seeded.PutAsJsonAsync("/api/employee/bank-details", new UpdateBankDetailsRequest("A", "B", "C", "D"))).StatusCode);
        Assert.Equal("null", await seeded.GetStringAsync("/api/employee/profile"));
    }
}
