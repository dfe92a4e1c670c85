/*
 * Immutable records carry request and response data for payment verification, checkout details,
 * discount-code validation and payments made wholly with coins.
 */
namespace LorvaNo.Domain;

public record VerifyPaymentResponse(bool Succeeded, string Message, int? OrderId, string? ActivationKey = null);
public record CheckoutInfoDto(bool IsEmployee, bool IsCustWtEmpBnfts, string DiscountCode, decimal CoinBalance, bool RightToApplyCoin, bool RightToGetFullDisc, string UserEmail, bool IsAdmin = false);
public record ValidateDiscountRequest(string Code, int ProductId);
public record ValidateDiscountResponse(bool IsValid, string Code, decimal DiscountAmount, decimal Commission, string ReferrerName, string Message);
/// <summary>
/// PlanType is "Lifetime" when a caller omits it.
/// </summary>
public record FullCoinPaymentRequest(int ProductId, string DiscountCode, decimal CoinDiscount, string EndUserEmail, string PlanType = "Lifetime");
/// <summary>
/// OrderId here is a nullable string, unlike the nullable int in VerifyPaymentResponse.
/// </summary>
public record FullCoinPaymentResponse(bool Succeeded, string? OrderId, string? ActivationKey, string? Message);
