/*
 * Immutable employee record with contact details and a discount code; the three sales figures
 * default to zero when omitted.
 */
namespace LorvaNo.Domain;

public record AssignedEmployeeDto(
    int     Id,
    string  Name,
    string  Email,
    string  Phone,
    string  AppliedFor,
    string  DiscountCode,
    int     SalesCount = 0,
    decimal TotalSales = 0,
    decimal TotalCommission = 0
);
