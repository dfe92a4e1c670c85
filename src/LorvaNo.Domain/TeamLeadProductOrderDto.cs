/*
 * Immutable positional record holding one product order row, with its pricing amounts, end-user
 * email, assigned employee and location, status and activation key.
 */
using System;

namespace LorvaNo.Domain
{
    /// <summary>
    /// Nullable parameters let rows without an order ID, employee, location, status or key still be
    /// built.
    /// </summary>
    public record TeamLeadProductOrderDto(
        int Sl, 
        int OrderIdInternal, 
        string? OrderId, 
        DateTime OrderDate, 
        string EndUserEmail, 
        int ProductId, 
        string ProductName, 
        decimal Rate, 
        decimal Discount, 
        decimal CoinDiscount, 
        decimal PayableAmount, 
        string? IndividualOrShopName, 
        int? EmployeeId, 
        string? EmployeeName, 
        int? EmployeeDistrictId, 
        string? District, 
        int? EmployeeConstituencyId, 
        string? Constituency, 
        string? Status, 
        string? ActivationKey);
}
