/*
 * Immutable positional record pairing a session identifier with the Razorpay payment, order and
 * signature strings to verify.
 */
namespace LorvaNo.Domain;

public record VerifySessionPaymentRequest(
    string SessionId,
    string RazorpayPaymentId,
    string RazorpayOrderId,
    string RazorpaySignature
);
