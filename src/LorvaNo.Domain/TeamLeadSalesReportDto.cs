/*
 * Holds overall quantity and earned, spent and balance coin totals alongside the report rows.
 */
namespace LorvaNo.Domain
{
    public record TeamLeadSalesReportDto(
    int TotalQuantity,
    decimal TotalEarnedCoins,
    decimal TotalSpendCoins,
    decimal TotalBalanceCoins,
    List<TeamLeadSalesReportRowDto> Rows
);
}
