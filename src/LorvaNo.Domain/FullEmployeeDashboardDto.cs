/*
 * Immutable record holding one employee's dashboard figures: coin balance, monthly sales, referral
 * outcomes, conversion rate and debits.
 */
namespace LorvaNo.Domain;

public record FullEmployeeDashboardDto(
    string UserName,
    string Email,
    decimal CoinBalance,
    int MonthSalesCount,
    decimal MonthEarnings,
    int TotalReferredCount,
    int SoldCustomerCount,
    int NotSoldCustomerCount,
    decimal ConversionRate,
    decimal CoinBalanceDebit,
    decimal CommissionDebit,
    decimal TotalDebit
);
