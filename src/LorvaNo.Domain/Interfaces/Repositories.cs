/*
 * Repository contracts built on IRepository<T>. Products use only the generic members. Orders add
 * per-user, detailed, status-update and recent-count queries. Pricing adds plan-with-features
 * reads and feature add and delete. CoreCount adds get-or-create and update. IVoucherRepo stands
 * alone: it works on ReceiptDTO and returns Response for saves, updates and deletes.
 */
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;

namespace LorvaNo.Application.Interfaces;

public interface IProductRepository : IRepository<Product>
{
}

public interface IOrderRepository : IRepository<Order>
{
    Task<IEnumerable<Order>> GetOrdersByUserIdAsync(string userId);
    Task<Order?> GetOrderWithDetailsAsync(int orderId);
    Task UpdateOrderStatusAsync(int orderId, OrderStatus status);
    Task<IEnumerable<Order>> GetRecentOrdersAsync(int count);
}

public interface IPricingRepository : IRepository<PricingPlan>
{
    Task<IEnumerable<PricingPlan>> GetPlansWithFeaturesAsync();
    Task<PricingPlan?> GetPlanWithFeaturesAsync(int id);
    Task AddFeatureAsync(PricingFeature feature);
    Task DeleteFeatureAsync(PricingFeature feature);
}

public interface ICoreCountRepository : IRepository<CoreCount>
{
    Task<CoreCount> GetOrCreateCoreCountAsync();
    Task UpdateCoreCountAsync(CoreCount coreCount);
}

/// <summary>
/// Not derived from IRepository&lt;VoucherHdr&gt;. The list read takes an employee id, the single
/// read takes a voucher Id and returns a ReceiptDTO instead of the entity.
/// </summary>
public interface IVoucherRepo
{
    Task<List<VoucherHdr>> GetAllAsync(string employeeId);
    Task<ReceiptDTO> GetAsync(int id);
    Task<int> GetNextReceiptNoAsync(string employeeId);
    Task<Response> SaveReceiptAsync(ReceiptDTO receiptDTO);
    Task<Response> UpdateReceiptAsync(ReceiptDTO receiptDTO);
    Task<Response> DeleteReceiptAsync(int id);
}
