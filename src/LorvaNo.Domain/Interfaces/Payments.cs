/*
 * Payment contracts that take the Career entity as payee. IPaymentService creates orders, verifies
 * an order id, payment id and signature, and pays out. IRazorpayPayoutService needs a contact id
 * before a fund account, and a reference id for each payout.
 */
using LorvaNo.Domain.Entities;

namespace LorvaNo.Application.Interfaces;

public interface IPaymentService
{
    Task<string> CreateOrderAsync(decimal amount, string receipt);
    bool VerifyPaymentSignature(string orderId, string paymentId, string signature);
    Task<string> ProcessPayoutAsync(Career employee, decimal amount);
}

public interface IRazorpayPayoutService
{
    Task<string> CreateContactAsync(Career employee);
    Task<string> EnsureFundAccountAsync(Career employee, string contactId);
    Task<string> ProcessPayoutAsync(Career employee, decimal amount, string referenceId);
}
