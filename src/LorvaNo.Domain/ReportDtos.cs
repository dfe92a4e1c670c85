/*
 * Declares immutable report records for customer summaries, ledger totals with their transactions,
 * and receipt lines; they only hold data and compare by value.
 */
namespace LorvaNo.Domain;
public record DetailedCustomerDto(
    string Id,
    string CustomerName,
    string? Email,
    string? PhoneNumber,
    string? CustomerType,
    DateTime RegisteredOn,
    bool IsSold,
    int TotalSoldCount,
    int ThisMonthCount,
    decimal TotalCommission,
    DateTime? LastPurchaseDate
);

/// <summary>
/// The totals are supplied by the caller, not computed from Transactions.
/// </summary>
public record SmLedgerReportDto(
    decimal TotalCredit,
    decimal TotalDebit,
    List<LedgerLogDto> Transactions
);

/// <summary>
/// TotalAmount is supplied separately, not derived from the other amounts.
/// </summary>
public record CustomerReceiptItemDto(
    int Id,
    int VoucherNo,
    DateTime? VoucherDate,
    string? EmployeeId,
    string? CustomerId,
    decimal ReceivedAmount,
    decimal DiscAmount,
    decimal TotalAmount,
    string? Remarks
);
