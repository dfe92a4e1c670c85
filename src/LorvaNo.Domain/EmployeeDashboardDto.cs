/*
 * Immutable positional record holding an employee's coin balance with a month's sales count and
 * earnings.
 */
namespace LorvaNo.Domain;

public record EmployeeDashboardDto(
    decimal CoinBalance,
    int MonthSalesCount,
    decimal MonthEarnings
);
