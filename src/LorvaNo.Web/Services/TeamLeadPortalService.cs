using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;
using LorvaNo.Infrastructure.Data;
using LorvaNo.SharedUI.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using ProfileDto = LorvaNo.SharedUI.Services.TeamLeadProfileDto;
using ProfileDetailsDto = LorvaNo.Domain.TeamLeadProfileDto;

namespace LorvaNo.Web.Services;

/// <summary>
/// The team lead portal for the signed-in user, from the database. The lead's area is their
/// TeamLeaderConstituency rows; a career belongs to the constituency AssemblyConstituencyId (else
/// SelectedAssemblyConstituencyId), and an order to the career whose DiscountCode it carries.
/// Orders count as sold when Paid or Completed.
/// </summary>
public class TeamLeadPortalService(ApplicationDbContext db, AuthenticationStateProvider authState, AccountService accounts,
    UserManager<ApplicationUser> users) : ITeamLeadPortalService
{
    /// <summary>
    /// Nothing is cached: each public call loads the area afresh, including every sold order that
    /// carries any discount code.
    /// </summary>
    private record Area(ApplicationUser? Lead, List<AssemblyConstituency> Constituencies, Dictionary<int, District> Districts,
        Dictionary<int, State> States, List<Career> Careers, List<(Order Order, Career Career)> Sales)
    {
        /// <summary>
        /// A district outside the area's dictionary gives an empty name rather than throwing;
        /// StateName does the same for a missing district or state.
        /// </summary>
        public string DistrictName(int districtId) => Districts.TryGetValue(districtId, out var d) ? d.Name : "";
        public string StateName(int districtId) =>
            Districts.TryGetValue(districtId, out var d) && States.TryGetValue(d.StateId, out var s) ? s.Name : "";
    }

    private static int? ConstituencyOf(Career c) => c.AssemblyConstituencyId ?? c.SelectedAssemblyConstituencyId;

    /// <summary>
    /// Explicit dates win (the pages send them with the preset); without them the preset gives the
    /// range in UTC days as the pages compute it. Both ends are whole days, inclusive.
    /// </summary>
    public static (DateTime? From, DateTime? To) DateRange(string? preset, DateTime? from, DateTime? to)
    {
        // Either date on its own wins over the preset, and the missing end stays open; times of
        // day are dropped.
        if (from.HasValue || to.HasValue) return (from?.Date, to?.Date);
        var today = DateTime.UtcNow.Date;
        return preset?.ToLowerInvariant() switch
        {
            "today" => (today, today),
            "week" => (today.AddDays(-((7 + (today.DayOfWeek - DayOfWeek.Monday)) % 7)), today),
            "month" => (new DateTime(today.Year, today.Month, 1), today),
            "year" => (new DateTime(today.Year, 1, 1), today),
            _ => (null, null)
        };
    }

    /// <summary>
    /// Only dates are compared, so an order at 23:59 on the To day is still in; a From after To
    /// matches nothing.
    /// </summary>
    private static bool InRange(DateTime at, (DateTime? From, DateTime? To) range) =>
        (!range.From.HasValue || at.Date >= range.From) && (!range.To.HasValue || at.Date <= range.To);

    /// <summary>
    /// A null or blank search matches everything; otherwise a null text never matches.
    /// </summary>
    private static bool Has(string? text, string? search) =>
        string.IsNullOrWhiteSpace(search) || (text ?? "").Contains(search.Trim(), StringComparison.OrdinalIgnoreCase);

    private async Task<ApplicationUser?> LeadAsync() =>
        await accounts.CurrentUserAsync((await authState.GetAuthenticationStateAsync()).User);

    private async Task<Area> AreaAsync()
    {
        var lead = await LeadAsync();
        // Without a signed-in lead the area is empty, so every report except the dashboard and the
        // profiles comes back empty rather than null.
        var allotted = lead == null ? new List<int>() : await db.TeamLeaderConstituencies
            .Where(t => t.TeamLeadUserId == lead.Id).Select(t => t.AssemblyConstituencyId).ToListAsync();
        var constituencies = await db.AssemblyConstituencies.AsNoTracking().Where(c => allotted.Contains(c.Id)).OrderBy(c => c.Name).ToListAsync();
        var ids = constituencies.Select(c => c.Id).ToList();
        var districtIds = constituencies.Select(c => c.DistrictId).Distinct().ToList();
        var districts = await db.Districts.AsNoTracking().Where(d => districtIds.Contains(d.Id)).ToDictionaryAsync(d => d.Id);
        var stateIds = districts.Values.Select(d => d.StateId).Distinct().ToList();
        var states = await db.States.AsNoTracking().Where(s => stateIds.Contains(s.Id)).ToDictionaryAsync(s => s.Id);
        // Careers with neither constituency id fall out here, and every career kept has its
        // constituency in the list, which the dictionary lookups in the product and sales reports
        // rely on.
        var careers = await db.Career.AsNoTracking().Include(c => c.AssemblyConstituency).Include(c => c.District)
            .Where(c => ids.Contains((c.AssemblyConstituencyId ?? c.SelectedAssemblyConstituencyId)!.Value))
            .OrderByDescending(c => c.Id).ToListAsync();

        // Codes match trimmed and ignoring case. Careers run newest first, so when two careers
        // share a code, the one with the highest Id takes the sales.
        var byCode = new Dictionary<string, Career>(StringComparer.OrdinalIgnoreCase);
        foreach (var c in careers.Where(c => !string.IsNullOrWhiteSpace(c.DiscountCode)))
            byCode.TryAdd(c.DiscountCode!.Trim(), c);
        // Matching is done in memory so that trimming and case-insensitivity apply; orders whose
        // code belongs to no career in the area are dropped.
        var orders = await db.Orders.AsNoTracking().Include(o => o.Product)
            .Where(o => (o.Status == OrderStatus.Paid || o.Status == OrderStatus.Completed) && o.DiscountCode != null).ToListAsync();
        var sales = orders.Where(o => byCode.ContainsKey(o.DiscountCode!.Trim()))
            .Select(o => (o, byCode[o.DiscountCode!.Trim()])).OrderByDescending(s => s.o.CreatedAt).ToList();
        return new Area(lead, constituencies, districts, states, careers, sales);
    }

    public async Task<TeamLeadDashboardData?> GetDashboardAsync()
    {
        var area = await AreaAsync();
        if (area.Lead == null) return null;
        var month = DateRange("month", null, null);
        // The sales count is all-time; only the amount is limited to this month in UTC.
        return new TeamLeadDashboardData(
            area.Lead.CustomerName ?? area.Lead.UserName ?? "",
            area.Constituencies.Count,
            area.Careers.Count(c => c.IsActive),
            area.Sales.Count,
            area.Sales.Where(s => InRange(s.Order.CreatedAt, month)).Sum(s => s.Order.TotalAmount));
    }

    public async Task<List<ConstituencyViewDto>?> GetConstituenciesAsync(int? districtId = null, DateTime? fromDate = null, DateTime? toDate = null)
    {
        var area = await AreaAsync();
        // No preset here, so without dates the sales cover all time.
        var range = DateRange(null, fromDate, toDate);
        return area.Constituencies.Where(c => districtId is null or 0 || c.DistrictId == districtId).Select(c =>
        {
            // Only active careers are listed, but the sales below include those of inactive
            // careers in the constituency.
            var employees = area.Careers.Where(e => e.IsActive && ConstituencyOf(e) == c.Id).ToList();
            var sales = area.Sales.Where(s => ConstituencyOf(s.Career) == c.Id && InRange(s.Order.CreatedAt, range)).ToList();
            return new ConstituencyViewDto(c.Id, c.Name, area.DistrictName(c.DistrictId), area.StateName(c.DistrictId), employees.Count,
                employees.Select(e => new EmployeeSummaryDto(e.Id, e.Name, e.Email, e.PhoneNo, e.DiscountCode ?? "", e.CoinBalance, e.IsActive)).ToList(),
                sales.Count, sales.Sum(s => s.Order.TotalAmount), sales.Sum(s => s.Order.CommissionAmount));
        }).ToList();
    }

    /// <summary>
    /// The counts cover all the lead's constituencies; the rows follow the district and search
    /// filters, and each employee's figures the date range.
    /// </summary>
    public async Task<TeamLeadConstituenciesReportDto?> GetDetailedConstituenciesAsync(string? datePreset = null, DateTime? fromDate = null,
        DateTime? toDate = null, int? districtId = null, string? search = null)
    {
        var area = await AreaAsync();
        var range = DateRange(datePreset, fromDate, toDate);
        // The search looks at the constituency name only.
        var rows = area.Constituencies.Where(c => (districtId is null or 0 || c.DistrictId == districtId) && Has(c.Name, search)).Select(c =>
            new TeamLeadConstituencyDetailDto(c.Id, c.Name, c.DistrictId, area.DistrictName(c.DistrictId), area.StateName(c.DistrictId), c.IsOccupaid,
                area.Careers.Where(e => e.IsActive && ConstituencyOf(e) == c.Id).Select(e =>
                {
                    // Only active employees are listed, so sales of inactive careers appear in no
                    // row.
                    var sales = area.Sales.Where(s => s.Career.Id == e.Id && InRange(s.Order.CreatedAt, range)).ToList();
                    return new AssignedEmployeeDto(e.Id, e.Name, e.Email, e.PhoneNo, e.AppliedFor, e.DiscountCode ?? "",
                        sales.Count, sales.Sum(s => s.Order.TotalAmount), sales.Sum(s => s.Order.CommissionAmount));
                }).ToList())).ToList();
        return new TeamLeadConstituenciesReportDto(area.Constituencies.Count, area.Careers.Count(c => c.IsActive), rows);
    }

    public async Task<TeamLeadProductOrdersReportDto?> GetProductOrdersAsync(string? preset = null, DateTime? fromDate = null, DateTime? toDate = null,
        int? districtId = null, int? employeeId = null, int? productId = null, string? search = null, int? constituencyId = null)
    {
        var area = await AreaAsync();
        var range = DateRange(preset, fromDate, toDate);
        var constituencies = area.Constituencies.ToDictionary(c => c.Id);
        var userIds = area.Sales.Select(s => s.Order.UserId).Distinct().ToList();
        var names = await db.Users.AsNoTracking().Where(u => userIds.Contains(u.Id)).ToDictionaryAsync(u => u.Id, u => u.CustomerName ?? u.UserName);

        var rows = area.Sales.Where(s => InRange(s.Order.CreatedAt, range)).Select(s =>
        {
            var (o, e) = s;
            // Cannot miss: every sale's career comes from the area, whose constituency is in this
            // dictionary.
            var c = constituencies[ConstituencyOf(e)!.Value];
            // Without a user or with a blank name, the customer falls back to the end-user email,
            // which may be null.
            var customer = o.UserId != null && names.TryGetValue(o.UserId, out var n) && !string.IsNullOrWhiteSpace(n) ? n : o.EndUserEmail;
            // Sl is filled in after filtering, so numbers run 1..n without gaps.
            return new TeamLeadProductOrderDto(0, o.Id, o.OrderNumber ?? o.Id.ToString(), o.CreatedAt, o.EndUserEmail ?? "", o.ProductId,
                o.Product?.Name ?? $"Product #{o.ProductId}", o.Price, o.DiscountAmount, o.CoinDiscount, o.PayableAmount, customer,
                e.Id, e.Name, c.DistrictId, area.DistrictName(c.DistrictId), c.Id, c.Name, o.Status.ToString(), o.ActivationKey);
        }).Where(r => (districtId is null or 0 || r.EmployeeDistrictId == districtId) && (employeeId is null or 0 || r.EmployeeId == employeeId)
            && (productId is null or 0 || r.ProductId == productId) && (constituencyId is null or 0 || r.EmployeeConstituencyId == constituencyId)
            && (Has(r.OrderId, search) || Has(r.EndUserEmail, search) || Has(r.ProductName, search) || Has(r.IndividualOrShopName, search)
                || Has(r.EmployeeName, search) || Has(r.District, search) || Has(r.Constituency, search)))
            .Select((r, i) => r with { Sl = i + 1 }).ToList();

        // Totals cover only the filtered rows.
        return new TeamLeadProductOrdersReportDto(rows.Count, rows.Sum(r => r.Rate), rows.Sum(r => r.Discount),
            rows.Sum(r => r.CoinDiscount), rows.Sum(r => r.PayableAmount), rows);
    }

    /// <summary>
    /// One row per employee of the lead's constituencies: the active ones, and any other with
    /// sales in the range. Earned coins are the commission of their sold orders, spent coins the
    /// coin discount on them, and the balance the difference.
    /// </summary>
    public async Task<TeamLeadSalesReportDto?> GetSalesReportAsync(string? preset = null, DateTime? fromDate = null, DateTime? toDate = null,
        int? productId = null, int? districtId = null, int? constituencyId = null, string? search = null)
    {
        var area = await AreaAsync();
        var range = DateRange(preset, fromDate, toDate);
        var constituencies = area.Constituencies.ToDictionary(c => c.Id);
        // Employees that are inactive and have no sales of the chosen product in the range become
        // null and are dropped by OfType.
        var rows = area.Careers.Select(e =>
        {
            var c = constituencies[ConstituencyOf(e)!.Value];
            var sales = area.Sales.Where(s => s.Career.Id == e.Id && InRange(s.Order.CreatedAt, range)
                && (productId is null or 0 || s.Order.ProductId == productId)).Select(s => s.Order).ToList();
            // The balance goes negative when coin discounts exceed commission; for example 50
            // earned and 80 spent gives -30.
            var earned = sales.Sum(o => o.CommissionAmount);
            var spent = sales.Sum(o => o.CoinDiscount);
            // StateId is null when the district is not in the area's dictionary.
            return e.IsActive || sales.Count > 0 ? new TeamLeadSalesReportRowDto(0, area.Districts.GetValueOrDefault(c.DistrictId)?.StateId,
                area.StateName(c.DistrictId), c.DistrictId, area.DistrictName(c.DistrictId), c.Id, c.Name, e.Id, e.Name, e.PhoneNo,
                sales.Count, earned, spent, earned - spent) : null;
        }).OfType<TeamLeadSalesReportRowDto>().Where(r => (districtId is null or 0 || r.DistrictId == districtId)
            && (constituencyId is null or 0 || r.AssemblyConstituencyId == constituencyId)
            && (Has(r.EmployeeName, search) || Has(r.PhoneNumber, search) || Has(r.AssemblyConstituencyName, search)))
            .OrderBy(r => r.DistrictName).ThenBy(r => r.AssemblyConstituencyName).ThenBy(r => r.EmployeeName)
            .Select((r, i) => r with { Sl = i + 1 }).ToList();

        return new TeamLeadSalesReportDto(rows.Sum(r => r.Quantity), rows.Sum(r => r.EarnedTotalCoinDiscount),
            rows.Sum(r => r.SpendCoinDiscount), rows.Sum(r => r.BalanceCoinDiscount), rows);
    }

    public async Task<List<Career>?> GetTeamLeadCareersAsync(string? filterStatus = null, string? search = null) =>
        (await AreaAsync()).Careers.Where(c => filterStatus switch { "active" => c.IsActive, "inactive" => !c.IsActive, _ => true }
            && (Has(c.Name, search) || Has(c.Email, search) || Has(c.PhoneNo, search) || Has(c.AppliedFor, search)
                || Has(c.EducationalQualification, search) || Has(c.Address, search) || Has(c.AssemblyConstituency?.Name, search))).ToList();

    public async Task<Career?> GetTeamLeadCareerByIdAsync(int id) => (await AreaAsync()).Careers.FirstOrDefault(c => c.Id == id);

    /// <summary>
    /// Saves what EditCareer edits. An active career with credentials gets its Employee login as
    /// the admin's EditCareer gives it, but never takes over an admin's or a team lead's account.
    /// </summary>
    public async Task<bool> UpdateTeamLeadCareerAsync(Career career)
    {
        // Limits edits to careers in the lead's area.
        if (await GetTeamLeadCareerByIdAsync(career.Id) == null) return false;
        var stored = (await db.Career.FindAsync(career.Id))!;
        stored.IsActive = career.IsActive;
        stored.SelectedStateId = career.SelectedStateId;
        stored.SelectedDistrictId = career.SelectedDistrictId;
        stored.SelectedAssemblyConstituencyId = career.SelectedAssemblyConstituencyId;
        stored.DiscountCode = career.DiscountCode;
        stored.EmployeeUserName = career.EmployeeUserName;
        // Kept only until the login is made with it.
        stored.EmployeePassword = career.EmployeePassword;

        if (stored.IsActive && !string.IsNullOrWhiteSpace(stored.EmployeeUserName) && !string.IsNullOrWhiteSpace(stored.EmployeePassword))
        {
            // Falling back to the email reuses an existing account of the applicant; its user name
            // is left unchanged.
            var user = await users.FindByNameAsync(stored.EmployeeUserName) ?? await users.FindByEmailAsync(stored.Email);
            if (user == null)
            {
                user = new ApplicationUser { UserName = stored.EmployeeUserName, Email = stored.Email, EmailConfirmed = true,
                    PhoneNumber = stored.PhoneNo, CustomerName = stored.Name };
                // Each early false comes before SaveChangesAsync, so none of the field edits above
                // are saved either.
                if (!(await users.CreateAsync(user, stored.EmployeePassword)).Succeeded) return false;
            }
            else
            {
                // An admin or team lead account found by name or email makes the whole update
                // fail.
                if (await users.IsInRoleAsync(user, "Admin") || await users.IsInRoleAsync(user, "TeamLead")) return false;
                if (!(await users.ResetPasswordAsync(user, await users.GeneratePasswordResetTokenAsync(user), stored.EmployeePassword)).Succeeded) return false;
            }
            if (!await users.IsInRoleAsync(user, "Employee")) await users.AddToRoleAsync(user, "Employee");
            stored.ApplicationUserId = user.Id;
            // The password is cleared only once a login has been made or reset; otherwise it stays
            // stored.
            stored.EmployeePassword = null;
        }
        await db.SaveChangesAsync();
        return true;
    }

    public async Task<bool> DeleteTeamLeadCareerAsync(int id)
    {
        if (await GetTeamLeadCareerByIdAsync(id) == null) return false;
        // Only the career is removed; orders carrying its discount code stay but no longer count
        // for the area.
        db.Career.Remove((await db.Career.FindAsync(id))!);
        await db.SaveChangesAsync();
        return true;
    }

    /// <summary>
    /// The API's profile: the user, with the applicant details of the career they were promoted
    /// from, if any.
    /// </summary>
    public async Task<ProfileDetailsDto?> GetProfileDetailsAsync()
    {
        var lead = await LeadAsync();
        if (lead == null) return null;
        var career = await db.Career.AsNoTracking().FirstOrDefaultAsync(c => c.ApplicationUserId == lead.Id);
        return new ProfileDetailsDto(lead.Id, lead.CustomerName ?? "", lead.UserName ?? "", lead.Email ?? "", lead.PhoneNumber ?? "",
            career?.Address ?? "", career?.AppliedFor ?? "", career?.EducationalQualification ?? "", career?.Experience ?? "",
            career?.DiscountCode ?? "", career?.JoiningDate, lead.IsActive);
    }

    public async Task<ProfileDto?> GetProfileAsync()
    {
        var p = await GetProfileDetailsAsync();
        // AreaAsync resolves the signed-in user again, independently of the lookup above.
        return p == null ? null : new ProfileDto(p.Id, p.UserName, p.Email, p.PhoneNumber, (await AreaAsync()).Constituencies.Select(c => c.Name).ToList());
    }

    public async Task<bool> ChangePasswordAsync(string currentPassword, string newPassword) =>
        (await accounts.ChangePasswordAsync((await authState.GetAuthenticationStateAsync()).User, currentPassword, newPassword)).Succeeded;
}
