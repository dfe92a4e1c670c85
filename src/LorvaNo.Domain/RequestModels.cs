/*
 * Input shapes for registration, login, salesman creation, customer receipts and payment
 * verification. The three records other than VerifyPaymentRequest redeclare their positional
 * parameters as settable properties, which replaces the init-only properties a positional record
 * would otherwise get. LoginModel and RegisterModel carry [Required] and [EmailAddress] for
 * validation. VerifyPaymentRequest keeps plain positional, init-only properties.
 */
using System.ComponentModel.DataAnnotations;

namespace LorvaNo.Domain;

/// <summary>
/// The forms bind straight to these properties, so they are settable; the positional parameters
/// only give the starting values.
/// </summary>
public record RegisterModel(string Name, string Email, string PhoneNumber, string Password, string? ReferralCode, string CustomerType)
{
    [Required] public string Name { get; set; } = Name;
    [Required, EmailAddress] public string Email { get; set; } = Email;
    [Required] public string PhoneNumber { get; set; } = PhoneNumber;
    [Required] public string Password { get; set; } = Password;
    public string? ReferralCode { get; set; } = ReferralCode;
    public string CustomerType { get; set; } = CustomerType;
    /// <summary>
    /// Takes its starting value from the CustomerType argument, because it has no parameter of its
    /// own. E.g. new RegisterModel("n", "e", "p", "pw", null, "A") gives CustomerType "A" and
    /// UserType "A". Setting one of them later leaves the other unchanged.
    /// </summary>
    public string UserType { get; set; } = CustomerType;
}

public class LoginModel
{
    [Required, EmailAddress] public string Email { get; set; } = string.Empty;
    [Required] public string Password { get; set; } = string.Empty;
}

/// <summary>
/// Each of the six parameters has a settable property of the same name, so the record can be bound
/// field by field. As a record it still compares by value across all six.
/// </summary>
public record SaveSalesmanRequest(string CustomerName, string Email, string PhoneNumber, string PWord, bool RightToApplyCoin, bool RightToGetFullDisc)
{
    public string CustomerName { get; set; } = CustomerName;
    public string Email { get; set; } = Email;
    public string PhoneNumber { get; set; } = PhoneNumber;
    public string PWord { get; set; } = PWord;
    public bool RightToApplyCoin { get; set; } = RightToApplyCoin;
    public bool RightToGetFullDisc { get; set; } = RightToGetFullDisc;
}

/// <summary>
/// Id and VoucherNo are not redeclared, so they stay init-only and keep the constructor values,
/// while the other six can change afterwards. VoucherDate is nullable here, whereas
/// VoucherHdr.VoucherDate is not.
/// </summary>
public record CustomerReceiptRequest(int Id, int VoucherNo, DateTime? VoucherDate, string CustomerId, decimal ReceivedAmount, decimal DiscAmount, decimal TotalAmount, string? Remarks)
{
    public DateTime? VoucherDate { get; set; } = VoucherDate;
    public string CustomerId { get; set; } = CustomerId;
    public decimal ReceivedAmount { get; set; } = ReceivedAmount;
    public decimal DiscAmount { get; set; } = DiscAmount;
    public decimal TotalAmount { get; set; } = TotalAmount;
    public string? Remarks { get; set; } = Remarks;
}

/// <summary>
/// All eleven values are init-only properties. PlanType, DeviceId and DeviceIdName may be null,
/// while DiscountCode and EndUserEmail are declared as non-nullable strings.
/// </summary>
public record VerifyPaymentRequest(int ProductId, string PaymentId, string OrderId, string Signature, decimal Amount, string DiscountCode,
    decimal CoinDiscount, string? PlanType, string EndUserEmail, string? DeviceId, string? DeviceIdName);
