/*
 * Links one Order to one Product. Deleting the order removes the item, while deleting a referenced
 * product is restricted.
 */
namespace LorvaNo.Domain.Entities;

public class OrderItem
{
    public int Id { get; set; }
    public int OrderId { get; set; }
    public Order? Order { get; set; }
    public int ProductId { get; set; }
    public Product? Product { get; set; }
}
