/*
 * Shapes a ledger report: a list of transaction entries wrapped with totals and a coin balance.
 */
using System;
using System.Collections.Generic;

namespace LorvaNo.Domain
{
    public record LedgerLogDto(
        int Id,
        DateTime TranDate,
        string Particulars,
        string Narration,
        string TranType,
        decimal CreditAmount,
        decimal DebitAmount,
        decimal Amount,
        bool IsSettiled
    );

    /// <summary>
    /// The totals and balance are stored as given and are not computed from Transactions.
    /// </summary>
    public record LedgerReportDto(
        decimal TotalCredit,
        decimal TotalDebit,
        decimal CoinBalance,
        List<LedgerLogDto> Transactions
    );
}
