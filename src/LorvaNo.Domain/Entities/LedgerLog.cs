/*
 * One ledger transaction: code, type, date, two-decimal amount and narration, with an optional
 * user id and discount code and a settled flag.
 */
namespace LorvaNo.Domain.Entities;

public class LedgerLog
{
    public int Id { get; set; }
    public string TranCode { get; set; } = string.Empty;
    public string TranType { get; set; } = string.Empty;
    public DateTime TranDate { get; set; }
    public decimal Amount { get; set; }
    public string Narration { get; set; } = string.Empty;
    public string? ApplicationUserId { get; set; }
    public string? DiscCode { get; set; }
    public bool IsSettiled { get; set; }
}
