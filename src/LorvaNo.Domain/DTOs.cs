/*
 * Immutable record types carry purchased-item details, team-lead dashboard figures and
 * constituency data, and compare by value rather than by reference.
 */
namespace LorvaNo.Domain;

/// <summary>
/// OrderNumber and Status come last and default to null, so callers can build an item without them.
/// </summary>
public record MyAppItemDto(
    int OrderId,
    int ProductId,
    string ProductName,
    string ProductCode,
    string ImageUrl,
    string DownloadUrl,
    DateTime CreatedAt,
    string LicenseType,
    string ActivationKey,
    decimal TotalAmount,
    string? OrderNumber = null,
    string? Status = null
);

public record TeamLeadDashboardDto(
    int TotalConstituencies,
    int TotalSalesmen,
    int TotalAssigned
);

public record ConstituencyDto(
    int Id,
    string Name,
    string DistrictName,
    string StateName,
    bool IsOccupaid
);

public record FullTeamLeadDashboardDto(
    string UserName,
    int AllocatedConstituencyCount,
    int TotalUserCount,
    int TotalOrderCount,
    decimal MonthlyRevenue
)
{
    // Alias properties
    public int AllocatedConstituenciesCount => AllocatedConstituencyCount;
    /// <summary>
    /// Each alias reads its positional property on every access, so the two names can never
    /// disagree.
    /// </summary>
    public int SystemUsersCount => TotalUserCount;
    public int TotalOrdersCount => TotalOrderCount;
    public decimal ThisMonthRevenue => MonthlyRevenue;
}
