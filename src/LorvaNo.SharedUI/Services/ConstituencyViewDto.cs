namespace LorvaNo.SharedUI.Services;

/// <summary>
/// Response model for admin constituency view with employees and performance metrics
/// </summary>
public record ConstituencyViewDto(
    int Id,
    string ConstituencyName,
    string DistrictName,
    string StateName,
    int AssignedEmployeeCount,
    List<EmployeeSummaryDto> Employees,
    int TotalOrders,
    decimal TotalSalesAmount,
    decimal TotalCommission);
