/*
 * Immutable product data record whose value equality compares every field, including price,
 * discount amounts and download count.
 */
using System.ComponentModel.DataAnnotations;

namespace LorvaNo.Domain
{
  public record ProductDto(
    int Id,
    string Name,
    string Code,
    string Description,
    decimal Price,
    decimal DiscountAmount,
    decimal CoinDiscount,
    decimal Commission,
    string ImageUrl,
    string FileUrl,
    bool IsMobileApp,
    bool IsActive,
    int Downloads);
}
