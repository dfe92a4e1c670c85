namespace LorvaNo.SharedUI.Services;

/// <summary>
/// DTO for Dashboard data summary
/// </summary>
public record TeamLeadDashboardData(
    string UserName,
    int AllocatedConstituencyCount,
    int TotalUserCount,
    int TotalOrdersCount,
    decimal MonthlyRevenue);
