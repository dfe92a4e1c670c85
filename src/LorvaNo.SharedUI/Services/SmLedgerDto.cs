/*
 * Immutable record for one ledger entry, tied to a salesman by id and name.
 */
namespace LorvaNo.SharedUI.Services;

public record SmLedgerDto(
    int Id,
    int SalesmanId,
    string SalesmanName,
    string TranType,
    decimal Amount,
    string Remarks,
    DateTime CreatedAt);
