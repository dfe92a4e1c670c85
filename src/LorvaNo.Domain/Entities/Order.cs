/*
 * An order for one product. It carries a price breakdown with discount, coin and commission
 * amounts, a status, licence and activation data, and the Razorpay order, payment and signature
 * strings. It has both a single ProductId and an Items collection of OrderItem rows.
 */
using LorvaNo.Domain.Enums;

namespace LorvaNo.Domain.Entities;

public class Order
{
    public int Id { get; set; }
    public string? OrderNumber { get; set; }
    public string? UserId { get; set; }
    public string? EndUserEmail { get; set; }
    public int ProductId { get; set; }
    public Product? Product { get; set; }
    public string? ProductCode { get; set; }
    public decimal Price { get; set; }
    public decimal TotalAmount { get; set; }
    public decimal PayableAmount { get; set; }
    public string? DiscountCode { get; set; }
    public decimal DiscountAmount { get; set; }
    public decimal CoinDiscount { get; set; }
    public decimal CoinSpent { get; set; }
    public decimal CommissionAmount { get; set; }
    /// <summary>
    /// Stored as an int column, so the values follow enum order: Pending 0, Paid 1, Completed 2,
    /// Failed 3.
    /// </summary>
    public OrderStatus Status { get; set; }
    public string? ActivationKey { get; set; }
    public string LicenseType { get; set; } = string.Empty;
    public bool IsActive { get; set; }
    public string? RazorpayOrderId { get; set; }
    public string? RazorpayPaymentId { get; set; }
    public string? RazorpaySignature { get; set; }
    public DateTime CreatedAt { get; set; }
    /// <summary>
    /// Holds OrderItem rows linked by OrderId. It starts as an empty list, so adding items needs no
    /// null check, and the database cascades an order's deletion to them.
    /// </summary>
    public ICollection<OrderItem> Items { get; set; } = new List<OrderItem>();
}
