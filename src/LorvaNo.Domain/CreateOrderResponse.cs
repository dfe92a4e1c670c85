/*
 * Immutable result of creating a Razorpay order, with amount, currency, key and both messages.
 */
namespace LorvaNo.Domain
{
  public record CreateOrderResponse(
    bool Succeeded,
    string RazorpayOrderId,
    decimal Amount,
    string Currency,
    string KeyId,
    string ErrorMessage,
    string Message);
}
