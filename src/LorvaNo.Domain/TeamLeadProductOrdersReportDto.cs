/*
 * Immutable record that pairs an order list with a count and amount totals supplied by the caller;
 * nothing here checks them against Orders.
 */
using System.Collections.Generic;

namespace LorvaNo.Domain
{
    public record TeamLeadProductOrdersReportDto(
        int TotalOrdersCount, 
        decimal TotalRateAmount, 
        decimal TotalDiscountAmount, 
        decimal TotalCoinDiscountAmount, 
        decimal TotalPayableAmount, 
        List<TeamLeadProductOrderDto> Orders);
}
