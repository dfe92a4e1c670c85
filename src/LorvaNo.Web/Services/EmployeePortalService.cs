using LorvaNo.Application.Interfaces;
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;
using LorvaNo.Infrastructure.Data;
using LorvaNo.SharedUI.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using LedgerLogDto = LorvaNo.Domain.LedgerLogDto;

namespace LorvaNo.Web.Services;

/// <summary>
/// The employee portal for the signed-in user, computed from the database. The pages call it
/// directly; the app reaches it through the api/employee endpoints.
/// The employee's career is found as Checkout finds it (by user id, else by email); their
/// customers are the users whose ReferralCode is the career's DiscountCode, and their sales the
/// paid or completed orders made with that code. Receipts, receipt discounts and coin credits
/// are credits (VoucherRepo writes receipts as negative amounts), as is any amount above zero;
/// the other entries are debits.
/// </summary>
public class EmployeePortalService(ApplicationDbContext db, UserManager<ApplicationUser> userManager,
    AuthenticationStateProvider authState, AccountService accounts, IVoucherRepo vouchers) : IEmployeePortalService
{
    /// <summary>
    /// The lines VoucherRepo writes for a receipt; they are never open entries themselves.
    /// </summary>
    private static readonly string[] ReceiptTypes = { "Customer Receipt", "Customer Discount" };

    /// <summary>
    /// Receipt lines are credits even though they are stored as negative amounts; ToDtosAsync shows
    /// them as absolute values.
    /// </summary>
    private static bool IsCredit(LedgerLog l) => ReceiptTypes.Contains(l.TranType) || l.TranType == "Coin Credit" || l.Amount > 0;

    /// <summary>
    /// The first day of the current month, in UTC.
    /// </summary>
    private static DateTime MonthStart => new(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1);

    private async Task<ApplicationUser?> UserAsync() =>
        await accounts.CurrentUserAsync((await authState.GetAuthenticationStateAsync()).User);

    private async Task<(ApplicationUser? User, Career? Career, string? Code)> EmployeeAsync()
    {
        var user = await UserAsync();
        if (user == null) return (null, null, null);
        var email = (user.Email ?? "").ToLower();
        // A match by user id is ordered before a match by email. Inactive careers are matched as
        // well.
        var career = await db.Career.AsNoTracking().Where(c => c.ApplicationUserId == user.Id || c.Email.ToLower() == email)
            .OrderByDescending(c => c.ApplicationUserId == user.Id).FirstOrDefaultAsync();
        // A blank DiscountCode gives a null code, and then every list built from the code is
        // empty.
        var code = string.IsNullOrWhiteSpace(career?.DiscountCode) ? null : career.DiscountCode.Trim().ToUpperInvariant();
        return (user, career, code);
    }

    /// <summary>
    /// The code is already trimmed and upper-cased; the user's ReferralCode is upper-cased but not
    /// trimmed.
    /// </summary>
    private IQueryable<ApplicationUser> Referred(string code) =>
        db.Users.AsNoTracking().Where(u => u.ReferralCode != null && u.ReferralCode.ToUpper() == code);

    private IQueryable<ApplicationUser> SalesmenOf(string code) => Referred(code).Where(u => u.CustomerType == "Salesman");

    /// <summary>
    /// Only Paid or Completed orders count as sales; Pending and Failed sessions are left out.
    /// </summary>
    private Task<List<Order>> SalesAsync(string code) =>
        db.Orders.AsNoTracking().Where(o => o.DiscountCode != null && o.DiscountCode.ToUpper() == code &&
            (o.Status == OrderStatus.Paid || o.Status == OrderStatus.Completed)).ToListAsync();

    /// <summary>
    /// The employee's own entries and those made with their discount code, oldest first.
    /// </summary>
    private Task<List<LedgerLog>> LedgerAsync(string userId, string? code) =>
        db.LedgerLogs.AsNoTracking().Where(l => l.ApplicationUserId == userId || (code != null && l.DiscCode != null && l.DiscCode.ToUpper() == code))
            .OrderBy(l => l.TranDate).ToListAsync();

    /// <summary>
    /// A customer's entries not yet settled by a receipt (or settled by the receipt being edited).
    /// </summary>
    private IQueryable<LedgerLog> OpenEntries(string customerId, int receiptId = 0)
    {
        // A receipt marks the entries it settles with Settled_{id} in their Narration, so editing
        // that receipt offers those entries again.
        var tag = receiptId == 0 ? null : $"Settled_{receiptId}";
        // The query is left tracked so VoucherRepo can update the same entries.
        return db.LedgerLogs.Where(l => l.ApplicationUserId == customerId && !ReceiptTypes.Contains(l.TranType) && (!l.IsSettiled || l.Narration == tag));
    }

    private static bool InRange(DateTime date, DateTime? from, DateTime? to) =>
        (from == null || date >= from.Value.Date) && (to == null || date < to.Value.Date.AddDays(1));

    private static bool Matches(string? search, params string?[] fields) =>
        string.IsNullOrWhiteSpace(search) || fields.Any(f => f != null && f.Contains(search.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Particulars is the party (the user the entry belongs to), Narration the entry's own text.
    /// </summary>
    private async Task<List<LedgerLogDto>> ToDtosAsync(IEnumerable<LedgerLog> logs)
    {
        var ids = logs.Select(l => l.ApplicationUserId).Distinct().ToList();
        // One query fetches all names; an entry whose user is not found gets an empty party.
        var names = await db.Users.AsNoTracking().Where(u => ids.Contains(u.Id)).ToDictionaryAsync(u => u.Id, u => u.CustomerName ?? u.Email ?? "");
        // For example, a Customer Receipt of -500 shows as a credit of 500, and a CoinDiscount of
        // -200 as a debit of 200.
        return logs.Select(l => new LedgerLogDto(l.Id, l.TranDate, names.GetValueOrDefault(l.ApplicationUserId ?? "", ""), l.Narration, l.TranType,
            IsCredit(l) ? Math.Abs(l.Amount) : 0, IsCredit(l) ? 0 : Math.Abs(l.Amount), l.Amount, l.IsSettiled)).ToList();
    }

    /// <summary>
    /// A career's own place, else the one selected for it, as the admin reports take it.
    /// </summary>
    private async Task<(string State, string District, string Constituency)> PlaceAsync(Career c) => (
        await db.States.Where(s => s.Id == (c.StateId ?? c.SelectedStateId)).Select(s => s.Name).FirstOrDefaultAsync() ?? "",
        await db.Districts.Where(d => d.Id == (c.DistrictId ?? c.SelectedDistrictId)).Select(d => d.Name).FirstOrDefaultAsync() ?? "",
        await db.AssemblyConstituencies.Where(a => a.Id == (c.AssemblyConstituencyId ?? c.SelectedAssemblyConstituencyId)).Select(a => a.Name).FirstOrDefaultAsync() ?? "");

    /// <summary>
    /// An unset DateTime is treated as unknown.
    /// </summary>
    private static DateTime? Known(DateTime date) => date == default ? null : date;

    private static AuthResponse Fail(string message) => new(false, "", message, "");

    public async Task<FullEmployeeDashboardDto?> GetDashboardAsync()
    {
        var (user, career, code) = await EmployeeAsync();
        if (user == null) return null;
        var month = code == null ? new() : (await SalesAsync(code)).Where(o => o.CreatedAt >= MonthStart).ToList();
        var customers = await CustomerRowsAsync(code, null, null);
        var sold = customers.Count(c => c.IsSold);
        var ledger = await LedgerAsync(user.Id, code);
        // Only negative amounts count as debits: -200 adds 200, and +50 adds nothing.
        decimal Debit(string type) => ledger.Where(l => l.TranType == type).Sum(l => Math.Max(-l.Amount, 0));
        decimal coinDebit = Debit("CoinDiscount"), commissionDebit = Debit("CommissionDiscount");
        return new FullEmployeeDashboardDto(user.CustomerName ?? user.UserName ?? "", user.Email ?? "", career?.CoinBalance ?? 0,
            month.Count, month.Sum(o => o.CommissionAmount), customers.Count, sold, customers.Count - sold,
            customers.Count == 0 ? 0 : Math.Round(sold * 100m / customers.Count, 1), coinDebit, commissionDebit, coinDebit + commissionDebit);
    }

    public async Task<EmployeeProfileDto?> GetProfileAsync()
    {
        var (_, c, _) = await EmployeeAsync();
        if (c == null) return null;
        var (state, district, constituency) = await PlaceAsync(c);
        return new EmployeeProfileDto(c.Id, c.Name, c.Email, c.PhoneNo, Known(c.DateOfBirth), c.Gender, c.AppliedFor, c.EducationalQualification,
            c.ProfossionalQualification, c.Experience, state, district, constituency, c.Address, c.Message ?? "", c.IsActive, Known(c.JoiningDate),
            c.DiscountCode ?? "", c.CoinBalance, c.BankName!, c.BranchName!, c.IfscCode!, c.BankAccountNumber!);
    }

    public async Task<bool> ChangePasswordAsync(string currentPassword, string newPassword) =>
        (await accounts.ChangePasswordAsync((await authState.GetAuthenticationStateAsync()).User, currentPassword, newPassword)).Succeeded;

    public async Task<List<SharedUI.Services.LedgerLogDto>?> GetLedgerReportAsync(DateTime? fromDate = null, DateTime? toDate = null)
    {
        var (user, _, code) = await EmployeeAsync();
        if (user == null) return null;
        // Without a code only the employee's own entries are listed.
        return (await LedgerAsync(user.Id, code)).Where(l => InRange(l.TranDate, fromDate, toDate))
            .Select(l => new SharedUI.Services.LedgerLogDto(l.Id, l.DiscCode ?? "", l.TranType, l.Amount, l.Narration, l.TranDate, l.IsSettiled)).ToList();
    }

    public async Task<List<CustomerDto>?> GetCustomersAsync(string? search = null)
    {
        var (_, _, code) = await EmployeeAsync();
        // With no code the result is an empty list, not null.
        if (code == null) return new();
        return (await Referred(code).OrderBy(u => u.CustomerName).ToListAsync())
            .Where(u => Matches(search, u.CustomerName, u.Email, u.PhoneNumber))
            .Select(u => new CustomerDto(u.Id, u.CustomerName ?? "", u.Email ?? "", u.PhoneNumber ?? "", u.CustomerType ?? "")).ToList();
    }

    /// <summary>
    /// A salesman buys with the employee's code and draws on the employee's career coins at
    /// checkout, so that balance is shown; no location is kept for a salesman.
    /// </summary>
    public async Task<List<SalesmanDto>?> GetSalesmenAsync(string? search = null)
    {
        var (_, career, code) = await EmployeeAsync();
        if (code == null) return new();
        return (await SalesmenOf(code).OrderBy(u => u.CustomerName).ToListAsync())
            .Where(u => Matches(search, u.CustomerName, u.Email, u.PhoneNumber))
            .Select(u => new SalesmanDto(u.Id, u.CustomerName ?? u.Email ?? "", u.Email ?? "", u.PhoneNumber!, u.ReferralCode ?? "", career!.CoinBalance,
                "", "", u.IsActive, u.RightToApplyCoin, u.RightToGetFullDisc)).ToList();
    }

    /// <summary>
    /// Salesmen are users with string ids, so a salesman id given as a number matches none.
    /// </summary>
    public async Task<List<SmLedgerDto>?> GetSmLedgerAsync(int? salesmanId = null, DateTime? fromDate = null, DateTime? toDate = null)
    {
        var (_, _, code) = await EmployeeAsync();
        // Any numeric salesman id returns an empty list.
        if (code == null || salesmanId != null) return new();
        var salesmen = await SalesmenOf(code).ToDictionaryAsync(u => u.Id, u => u.CustomerName ?? u.Email ?? "");
        var ids = salesmen.Keys.ToList();
        return (await db.LedgerLogs.AsNoTracking().Where(l => ids.Contains(l.ApplicationUserId!)).OrderBy(l => l.TranDate).ToListAsync())
            .Where(l => InRange(l.TranDate, fromDate, toDate))
            .Select(l => new SmLedgerDto(l.Id, 0, salesmen[l.ApplicationUserId!], l.TranType, l.Amount, l.Narration, l.TranDate)).ToList();
    }

    public async Task<List<CustomerReceiptItemDto>?> GetCustomerReceiptsAsync()
    {
        var user = await UserAsync();
        if (user == null) return null;
        return (await vouchers.GetAllAsync(user.Id)).Select(v => new CustomerReceiptItemDto(v.Id, v.VoucherNo, v.VoucherDate, v.EmployeeId,
            v.CustomerId, v.ReceivedAmount, v.DiscAmount, v.TotalAmount, v.Remarks)).ToList();
    }

    public async Task<bool> AddReceiptAsync(CustomerReceiptDto receipt) =>
        (await SaveCustomerReceiptAsync(new CustomerReceiptRequest(receipt.Id, receipt.VoucherNo, receipt.VoucherDate, receipt.CustomerId,
            receipt.ReceivedAmount, receipt.DiscAmount, receipt.TotalAmount, receipt.Remarks)))?.Succeeded == true;

    public async Task<bool> UpdateBankDetailsAsync(UpdateBankDetailsRequest request)
    {
        var (_, found, _) = await EmployeeAsync();
        // EmployeeAsync reads without tracking, so the career is loaded again here for the save.
        var career = found == null ? null : await db.Career.FindAsync(found.Id);
        if (career == null) return false;
        career.BankName = request.BankName;
        career.BranchName = request.BranchName;
        career.IfscCode = request.IfscCode;
        career.BankAccountNumber = request.BankAccountNumber;
        await db.SaveChangesAsync();
        return true;
    }

    /// <summary>
    /// Creates a Customer-role login of type Salesman under the employee's code, or, when the email
    /// is already one of the employee's salesmen, updates it (a blank password keeps the old one).
    /// </summary>
    public async Task<AuthResponse?> SaveSalesmanAsync(SaveSalesmanRequest request)
    {
        var (_, _, code) = await EmployeeAsync();
        if (code == null) return Fail("No career with a discount code is linked to your account.");
        if (string.IsNullOrWhiteSpace(request.CustomerName) || string.IsNullOrWhiteSpace(request.Email))
            return Fail("Please enter the salesman's name and email.");
        var email = request.Email.Trim();
        var user = await userManager.FindByEmailAsync(email);
        var isNew = user == null;
        // An existing email is taken only when it is one of this employee's salesmen; any other
        // account is refused rather than taken over.
        if (user != null && !await SalesmenOf(code).AnyAsync(u => u.Id == user.Id))
            return Fail("An account with this email already exists.");
        if (isNew && string.IsNullOrWhiteSpace(request.PWord)) return Fail("Please enter a password for the new salesman.");

        // Only a new login gets the Salesman type and the employee's code, which ties the salesman
        // to this employee.
        user ??= new ApplicationUser { UserName = email, Email = email, CustomerType = "Salesman", ReferralCode = code, IsActive = true };
        user.CustomerName = request.CustomerName.Trim();
        user.PhoneNumber = request.PhoneNumber?.Trim();
        user.RightToApplyCoin = request.RightToApplyCoin;
        user.RightToGetFullDisc = request.RightToGetFullDisc;

        IdentityResult result;
        if (isNew)
        {
            result = await userManager.CreateAsync(user, request.PWord);
            if (result.Succeeded) result = await userManager.AddToRoleAsync(user, "Customer");
        }
        else
        {
            // A reset token is used, so the old password need not be known.
            result = string.IsNullOrWhiteSpace(request.PWord) ? IdentityResult.Success
                : await userManager.ResetPasswordAsync(user, await userManager.GeneratePasswordResetTokenAsync(user), request.PWord);
            if (result.Succeeded) result = await userManager.UpdateAsync(user);
        }
        return result.Succeeded ? new AuthResponse(true, "", "Salesman saved successfully.", "Customer")
            : Fail(string.Join(" ", result.Errors.Select(e => e.Description)));
    }

    public async Task<List<DetailedCustomerDto>?> GetDetailedCustomersAsync(DateTime? fromDate = null, DateTime? toDate = null,
        string? status = null, string? customerType = null, string? search = null)
    {
        var (_, _, code) = await EmployeeAsync();
        return (await CustomerRowsAsync(code, fromDate, toDate))
            .Where(c => status switch { "sold" => c.IsSold, "unsold" => !c.IsSold, _ => true })
            .Where(c => string.IsNullOrEmpty(customerType) || string.Equals(c.CustomerType, customerType, StringComparison.OrdinalIgnoreCase))
            .Where(c => Matches(search, c.CustomerName, c.Email, c.PhoneNumber)).ToList();
    }

    /// <summary>
    /// Each referred customer with their sales in the date range. No registration date is stored
    /// for a user, so RegisteredOn stays unset.
    /// </summary>
    private async Task<List<DetailedCustomerDto>> CustomerRowsAsync(string? code, DateTime? fromDate, DateTime? toDate)
    {
        if (code == null) return new();
        var users = await Referred(code).OrderBy(u => u.CustomerName).ToListAsync();
        // The date range limits the sales, so whether a customer counts as sold depends on the
        // range.
        var sales = (await SalesAsync(code)).Where(o => InRange(o.CreatedAt, fromDate, toDate)).ToList();
        return users.Select(u =>
        {
            // Sales are matched on the order's UserId, which is the end user the licence went to.
            var own = sales.Where(o => o.UserId == u.Id).ToList();
            return new DetailedCustomerDto(u.Id, u.CustomerName ?? u.Email ?? "", u.Email, u.PhoneNumber, u.CustomerType, default,
                own.Count > 0, own.Count, own.Count(o => o.CreatedAt >= MonthStart), own.Sum(o => o.CommissionAmount),
                own.Count > 0 ? own.Max(o => o.CreatedAt) : null);
        }).ToList();
    }

    /// <summary>
    /// Coin balance is the career's own; credits and debits are summed over the listed entries.
    /// </summary>
    public async Task<LedgerReportDto?> GetFullLedgerReportAsync(DateTime? fromDate = null, DateTime? toDate = null, string? tranType = null)
    {
        var (user, career, code) = await EmployeeAsync();
        if (user == null || career == null) return null;
        var logs = (await LedgerAsync(user.Id, code)).Where(l => InRange(l.TranDate, fromDate, toDate) &&
            tranType switch { "credit" => IsCredit(l), "debit" => !IsCredit(l), _ => true });
        var rows = await ToDtosAsync(logs);
        // The totals cover only the filtered rows, while the coin balance is the career's full
        // balance.
        return new LedgerReportDto(rows.Sum(r => r.CreditAmount), rows.Sum(r => r.DebitAmount), career.CoinBalance, rows);
    }

    public async Task<SmLedgerReportDto?> GetSmLedgerReportAsync(string? salesmanId, DateTime? fromDate = null, DateTime? toDate = null)
    {
        var (_, _, code) = await EmployeeAsync();
        // Only one of this employee's own salesmen can be reported; otherwise the result is null.
        if (code == null || salesmanId == null || !await SalesmenOf(code).AnyAsync(u => u.Id == salesmanId)) return null;
        var logs = (await db.LedgerLogs.AsNoTracking().Where(l => l.ApplicationUserId == salesmanId).OrderBy(l => l.TranDate).ToListAsync())
            .Where(l => InRange(l.TranDate, fromDate, toDate));
        var rows = await ToDtosAsync(logs);
        return new SmLedgerReportDto(rows.Sum(r => r.CreditAmount), rows.Sum(r => r.DebitAmount), rows);
    }

    /// <summary>
    /// Saves (Id 0, numbered per employee) or updates one of the employee's receipts through
    /// VoucherRepo; the receipt settles all of the customer's open entries.
    /// </summary>
    public async Task<AuthResponse?> SaveCustomerReceiptAsync(CustomerReceiptRequest request)
    {
        var (user, _, code) = await EmployeeAsync();
        if (user == null) return Fail("User not found.");
        if (string.IsNullOrWhiteSpace(request.CustomerId)) return Fail("Please select a customer.");
        // The customer must be one referred with this employee's code.
        if (code == null || !await Referred(code).AnyAsync(u => u.Id == request.CustomerId)) return Fail("This customer is not one of yours.");
        VoucherHdr? existing = null;
        // An existing receipt is looked up among this employee's own receipts, so another
        // employee's receipt id is reported as not found.
        if (request.Id != 0 && (existing = (await vouchers.GetAllAsync(user.Id)).FirstOrDefault(v => v.Id == request.Id)) == null)
            return Fail($"Receipt {request.Id} not found.");

        var header = new VoucherHdr
        {
            Id = request.Id,
            VoucherNo = existing?.VoucherNo ?? await vouchers.GetNextReceiptNoAsync(user.Id),
            VoucherDate = request.VoucherDate ?? DateTime.UtcNow,
            EmployeeId = user.Id,
            CustomerId = request.CustomerId,
            ReceivedAmount = request.ReceivedAmount,
            DiscAmount = request.DiscAmount,
            TotalAmount = request.TotalAmount,
            Remarks = request.Remarks
        };
        // Loaded tracked, through the same context VoucherRepo uses, so its UpdateRange finds
        // these very instances.
        var receipt = new ReceiptDTO(header, await OpenEntries(request.CustomerId, request.Id).ToListAsync(), code);
        var result = existing == null ? await vouchers.SaveReceiptAsync(receipt) : await vouchers.UpdateReceiptAsync(receipt);
        return new AuthResponse(result.IsSuccess, "", result.Message, "");
    }

    public async Task<List<ConstituencyCareerDto>?> GetConstituencyUnassignedCareersAsync()
    {
        var (_, career, _) = await EmployeeAsync();
        // The career's own constituency is used, else the one selected for it.
        var constituencyId = career?.AssemblyConstituencyId ?? career?.SelectedAssemblyConstituencyId;
        if (constituencyId == null) return new();
        var list = new List<ConstituencyCareerDto>();
        // The constituency id exists only when the career does. The list covers careers in that
        // constituency with no selected constituency, leaving out the employee's own career.
        foreach (var c in await db.Career.AsNoTracking().Where(c => c.AssemblyConstituencyId == constituencyId &&
            c.SelectedAssemblyConstituencyId == null && c.Id != career!.Id).OrderBy(c => c.Name).ToListAsync())
        {
            var (state, district, constituency) = await PlaceAsync(c);
            var dob = Known(c.DateOfBirth);
            list.Add(new ConstituencyCareerDto(c.Id, c.Name, c.Email, c.PhoneNo, c.Address, c.EducationalQualification, c.ProfossionalQualification,
                c.Experience, c.AppliedFor, state, district, constituency, c.IsActive, c.JoiningDate, c.AssemblyConstituencyId, dob,
                dob == null ? null : (int)((DateTime.Today - dob.Value).TotalDays / 365.25)));
        }
        return list;
    }

    public async Task<decimal> GetCustomerPendingBalanceAsync(string customerId)
    {
        var (_, _, code) = await EmployeeAsync();
        if (code == null || !await Referred(code).AnyAsync(u => u.Id == customerId)) return 0;
        // Open entries are mostly negative, so their sum is negated: entries of -300 and -200 give
        // a pending balance of 500.
        return -(await OpenEntries(customerId).AsNoTracking().ToListAsync()).Sum(l => l.Amount);
    }
}
