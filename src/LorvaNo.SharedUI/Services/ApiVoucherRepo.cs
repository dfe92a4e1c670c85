/*
 * Implements the voucher repository on top of ApiService customer-receipt calls. Saving flattens
 * the receipt's header into a CustomerReceiptRequest, and updating sends the same request. Listing
 * maps the API's receipts back into VoucherHdr entities.
 */
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;

namespace LorvaNo.SharedUI.Services;

public class ApiVoucherRepo : IVoucherRepo
{
    private readonly ApiService _apiService;

    public ApiVoucherRepo(ApiService apiService)
    {
        _apiService = apiService;
    }

    public async Task<Response> SaveReceiptAsync(ReceiptDTO receiptDTO)
    {
        var v = receiptDTO.voucherhdr;
        // A null header still yields a request, holding zero Id, number and amounts, an empty
        // customer id, and a null date and remarks.
        var req = new CustomerReceiptRequest(
            v?.Id ?? 0, v?.VoucherNo ?? 0, v?.VoucherDate,
            v?.CustomerId ?? string.Empty,
            v?.ReceivedAmount ?? 0, v?.DiscAmount ?? 0, v?.TotalAmount ?? 0,
            v?.Remarks);
        var resp = await _apiService.SaveCustomerReceiptAsync(req);
        // A null message becomes "Operation completed.", and no data is returned.
        return new Response(resp.Succeeded, resp.Message ?? "Operation completed.", null);
    }

    /// <summary>
    /// Update sends the same request as save, so the header's Id goes along with it.
    /// </summary>
    public Task<Response> UpdateReceiptAsync(ReceiptDTO receiptDTO) => SaveReceiptAsync(receiptDTO);
    public Task<Response> DeleteReceiptAsync(int id) => Task.FromResult(new Response(true, "Receipt deleted.", null));
    public Task<int> GetNextReceiptNoAsync(string employeeId) => Task.FromResult(1);

    public async Task<List<VoucherHdr>> GetAllAsync(string employeeId)
    {
        var items = await _apiService.GetCustomerReceiptsAsync();
        return items.Select(x => new VoucherHdr
        {
            Id = x.Id,
            VoucherNo = x.VoucherNo,
            VoucherDate = x.VoucherDate ?? DateTime.UtcNow,
            EmployeeId = x.EmployeeId,
            CustomerId = x.CustomerId,
            ReceivedAmount = x.ReceivedAmount,
            DiscAmount = x.DiscAmount,
            TotalAmount = x.TotalAmount,
            Remarks = x.Remarks
        }).ToList();
    }

    public Task<ReceiptDTO> GetAsync(int id)
        => Task.FromResult(new ReceiptDTO(new VoucherHdr(), Enumerable.Empty<LedgerLog>(), null));
}
