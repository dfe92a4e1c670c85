/*
 * A catalogue product with a code, a name, text, a price and three further money amounts, image
 * and file links, flags and a download count.
 */
namespace LorvaNo.Domain.Entities;

public class Product
{
    public int Id { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public decimal Price { get; set; }
    public decimal DiscountAmount { get; set; }
    public decimal Commission { get; set; }
    public decimal CoinDiscount { get; set; }
    public string? ImageUrl { get; set; }
    public string? FileUrl { get; set; }
    public bool IsMobileApp { get; set; }
    /// <summary>
    /// Defaults to true, so a new Product is active unless set otherwise. The database column has
    /// no default, so this initial value is the one saved.
    /// </summary>
    public bool IsActive { get; set; } = true;
    public int Downloads { get; set; }
    public DateTime CreatedAt { get; set; }
}
