/*
 * Immutable record for one ledger log entry, with an IsSettiled flag.
 */
namespace LorvaNo.SharedUI.Services;

public record LedgerLogDto(
    int Id,
    string DiscCode,
    string TranType,
    decimal Amount,
    string Remarks,
    DateTime CreatedAt,
    bool IsSettiled);
