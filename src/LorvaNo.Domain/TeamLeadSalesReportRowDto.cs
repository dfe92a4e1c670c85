/*
 * Describes one sales report line: serial number, location ids and names, employee contact,
 * quantity and coin discount figures.
 */
namespace LorvaNo.Domain
{
    /// <summary>
    /// Location ids are nullable while their name strings are not.
    /// </summary>
    public record TeamLeadSalesReportRowDto(
    int Sl,
    int? StateId,
    string StateName,
    int? DistrictId,
    string DistrictName,
    int? AssemblyConstituencyId,
    string AssemblyConstituencyName,
    int EmployeeId,
    string EmployeeName,
    string PhoneNumber,
    int Quantity,
    decimal EarnedTotalCoinDiscount,
    decimal SpendCoinDiscount,
    decimal BalanceCoinDiscount);
}
