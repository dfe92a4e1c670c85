/*
 * Immutable salesman record; both rights flags default to false when callers omit them.
 */
namespace LorvaNo.Domain;

public record SalesmanDto(string Id, string Name, string Email, string Phone, string DiscountCode, decimal CoinBalance, string State, string District, bool IsActive,
    bool RightToApplyCoin = false, bool RightToGetFullDisc = false);
