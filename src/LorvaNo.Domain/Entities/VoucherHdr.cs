/*
 * One receipt voucher: number and date, employee and customer id strings, received, discount and
 * total amounts, and remarks.
 */
namespace LorvaNo.Domain.Entities;

public class VoucherHdr
{
    public int Id { get; set; }
    /// <summary>
    /// Not unique in the database, e.g. two rows for one employee may both carry VoucherNo 5.
    /// </summary>
    public int VoucherNo { get; set; }
    public DateTime VoucherDate { get; set; }
    public string EmployeeId { get; set; } = string.Empty;
    public string CustomerId { get; set; } = string.Empty;
    public decimal ReceivedAmount { get; set; }
    public decimal DiscAmount { get; set; }
    public decimal TotalAmount { get; set; }
    public string? Remarks { get; set; }
}
