/*
 * Carries one voucher header, its ledger logs and an optional discount code.
 */
using LorvaNo.Domain.Entities;

namespace LorvaNo.Domain
{
    public record ReceiptDTO(
    VoucherHdr voucherhdr,
    IEnumerable<LedgerLog> ledgerLogs,
    string? DiscCode = null)
    {
    }
}
