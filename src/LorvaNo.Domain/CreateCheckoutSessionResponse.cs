/*
 * Immutable positional record returning a success flag, session and Razorpay order identifiers, a
 * checkout URL and a message.
 */
namespace LorvaNo.Domain;

public record CreateCheckoutSessionResponse(
    bool Succeeded,
    string SessionId,
    string RazorpayOrderId,
    string CheckoutUrl,
    string Message
);
