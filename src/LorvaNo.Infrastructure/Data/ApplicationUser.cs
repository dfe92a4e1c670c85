/*
 * Extends the ASP.NET Core Identity user with a customer name and type, an active flag, a PWord
 * string, a referral code and two permission flags. These become seven extra AspNetUsers columns.
 */
using Microsoft.AspNetCore.Identity;

namespace LorvaNo.Infrastructure.Data;

public class ApplicationUser : IdentityUser
{
    public string? CustomerName { get; set; }
    public string? CustomerType { get; set; }
    public bool IsActive { get; set; }
    public string? PWord { get; set; }
    public string? ReferralCode { get; set; }
    public bool RightToApplyCoin { get; set; }
    public bool RightToGetFullDisc { get; set; }
}
