/*
 * Immutable positional record carrying the product, amount, plan type, discount code, coin
 * discount and end-user email for a checkout request.
 */
using System.Text.Json.Serialization;

namespace LorvaNo.Domain;

public record CreateCheckoutSessionRequest(
    int ProductId,
    decimal Amount,
    string PlanType,
    string DiscountCode,
    decimal CoinDiscount,
    string EndUserEmail
);
