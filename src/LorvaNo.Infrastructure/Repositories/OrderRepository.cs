/*
 * Reads orders through the shared context with their Product, and mostly Items, loaded, and
 * changes an order's status by id.
 */
using Microsoft.EntityFrameworkCore;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;
using LorvaNo.Infrastructure.Data;

namespace LorvaNo.Infrastructure.Repositories;

public class OrderRepository : Repository<Order>, IOrderRepository
{
    public OrderRepository(ApplicationDbContext context) : base(context)
    {
    }

    /// <summary>
    /// Returns one user's orders, newest first by CreatedAt; an unknown user yields an empty list.
    /// </summary>
    public async Task<IEnumerable<Order>> GetOrdersByUserIdAsync(string userId)
    {
        return await _context.Orders.Include(o => o.Product).Include(o => o.Items).Where(o => o.UserId == userId).OrderByDescending(o => o.CreatedAt).ToListAsync();
    }

    public async Task<Order?> GetOrderWithDetailsAsync(int orderId)
    {
        return await _context.Orders.Include(o => o.Product).Include(o => o.Items).Where(o => o.Id == orderId).FirstOrDefaultAsync();
    }

    /// <summary>
    /// FindAsync returns an already tracked order without a query; when no order has the id,
    /// nothing is saved and no error is raised.
    /// </summary>
    public async Task UpdateOrderStatusAsync(int orderId, OrderStatus status)
    {
        var order = await _context.Orders.FindAsync(orderId);
        if (order != null)
        {
            order.Status = status;
            await _context.SaveChangesAsync();
        }
    }

    /// <summary>
    /// Only Product is loaded here, so Items stays unloaded; returns at most count orders, newest
    /// first.
    /// </summary>
    public async Task<IEnumerable<Order>> GetRecentOrdersAsync(int count)
    {
        return await _context.Orders.Include(o => o.Product).OrderByDescending(o => o.CreatedAt).Take(count).ToListAsync();
    }
}
