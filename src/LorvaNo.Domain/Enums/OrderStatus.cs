/*
 * Order lifecycle values, stored as ints 0 to 3 in Orders.Status.
 */
namespace LorvaNo.Domain.Enums;

public enum OrderStatus
{
    Pending,
    Paid,
    Completed,
    Failed
}
