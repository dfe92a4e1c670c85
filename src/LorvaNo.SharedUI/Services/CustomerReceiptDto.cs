/*
 * Immutable record holding one customer receipt voucher, whose voucher date may be null.
 */
namespace LorvaNo.SharedUI.Services;

public record CustomerReceiptDto(
    int Id,
    int VoucherNo,
    DateTime? VoucherDate,
    string CustomerId,
    decimal ReceivedAmount,
    decimal DiscAmount,
    decimal TotalAmount,
    string Remarks);
