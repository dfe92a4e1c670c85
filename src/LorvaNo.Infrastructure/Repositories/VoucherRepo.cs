/*
 * Stores customer receipts as voucher headers and links each one to ledger entries through the
 * Narration text. A receipt's own entries carry "Receipt_{Id}", and the ledger entries it settles
 * carry "Settled_{Id}". Saving, updating and deleting each run in one database transaction and
 * return a Response rather than throwing. Update and delete first undo the existing tags, so that
 * settled entries become unsettled again before any new state is written.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.Infrastructure.Data;

namespace LorvaNo.Infrastructure.Repositories
{
    public class VoucherRepo : IVoucherRepo
    {
        /// <summary>
        /// Every method uses this one context, and each write method opens its own transaction on
        /// it.
        /// </summary>
        private ApplicationDbContext _db;
        public VoucherRepo(ApplicationDbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// Returns one employee's vouchers with the highest number first. They are read without
        /// change tracking because nothing here saves them back.
        /// </summary>
        public async Task<List<VoucherHdr>> GetAllAsync(string employeeId)
        {
            return await _db.voucherHdrs
                .Where(v => v.EmployeeId == employeeId)
                .OrderByDescending(v => v.VoucherNo)
                .AsNoTracking()
                .ToListAsync();
        }

        /// <summary>
        /// If no header exists, FindAsync's null becomes a KeyNotFoundException, which this method
        /// does not catch.
        /// </summary>
        public async Task<Domain.ReceiptDTO> GetAsync(int id)
        {
            var hdr = await _db.voucherHdrs.FindAsync(id) ?? throw new KeyNotFoundException($"Voucher with Id {id} not found.");
            // Ledger entries are matched by voucher number as text and by this header's Receipt_
            // tag, as numbers repeat between employees.
            var ledgerLogs = await _db.LedgerLogs.Where(l => l.TranCode == hdr.VoucherNo.ToString() && l.Narration == $"Receipt_{hdr.Id}").ToListAsync();
            return new ReceiptDTO(hdr, ledgerLogs);
        }

        public async Task<int> GetNextReceiptNoAsync(string employeeId)
        {
            // The cast to int? makes MaxAsync return null when the employee has no vouchers
            // instead of throwing. For example, no rows give 0 + 1 = 1, and a current maximum of
            // 41 gives 42.
            var maxNo = await _db.voucherHdrs.Where(v => v.EmployeeId == employeeId).MaxAsync(v => (int?)v.VoucherNo);
            return (maxNo ?? 0) + 1;
        }


        public async Task<Response> SaveReceiptAsync(ReceiptDTO receiptDTO)
        {
            await using var transaction = await _db.Database.BeginTransactionAsync();
            try
            {
                _db.voucherHdrs.Add(receiptDTO.voucherhdr);
                // The header is saved first so its generated Id exists before the "Receipt_" and
                // "Settled_" tags are built from it.
                await _db.SaveChangesAsync();

                var existingLogs = receiptDTO.ledgerLogs.ToList();
                // The incoming entries are the ones this receipt settles. An empty list tags
                // nothing.
                if (receiptDTO.ledgerLogs.Any())
                {
                    foreach ( var entry in existingLogs)
                    {
                        entry.Narration = $"Settled_{receiptDTO.voucherhdr.Id}";
                        entry.IsSettiled = true;
                    }
                    _db.LedgerLogs.UpdateRange(existingLogs);
                }    

                var ledgerLogs = new List<LedgerLog>();
                ledgerLogs.Add(new LedgerLog
                {
                    TranCode = receiptDTO.voucherhdr.VoucherNo.ToString(),
                    TranType = "Customer Receipt",
                    TranDate = DateTime.UtcNow,
                    Amount = -receiptDTO.voucherhdr.ReceivedAmount,
                    Narration = $"Receipt_{receiptDTO.voucherhdr.Id}",
                    ApplicationUserId = receiptDTO.voucherhdr.CustomerId,
                    DiscCode = receiptDTO.DiscCode
                });
                // A second entry is added only for a positive discount. With DiscAmount 20 it
                // posts -20, and zero adds nothing.
                if (receiptDTO.voucherhdr.DiscAmount > 0)
                {
                    ledgerLogs.Add(new LedgerLog
                    {
                        TranCode = receiptDTO.voucherhdr.VoucherNo.ToString(),
                        TranType = "Customer Discount",
                        TranDate = DateTime.UtcNow,
                        Amount = -receiptDTO.voucherhdr.DiscAmount,
                        Narration = $"Receipt_{receiptDTO.voucherhdr.Id}",
                        ApplicationUserId = receiptDTO.voucherhdr.CustomerId,
                        DiscCode = receiptDTO.DiscCode
                    });
                }
                _db.LedgerLogs.AddRange(ledgerLogs);
                // Both saves sit inside the transaction, so a failure here also undoes the header
                // inserted above.
                await _db.SaveChangesAsync();

                await transaction.CommitAsync();
                return new Response(true, "Receipt saved successfully.", receiptDTO.voucherhdr.Id);
            }
            catch (Exception ex)
            {
                // Any failure undoes both saves and returns the exception message in a failed
                // Response.
                await transaction.RollbackAsync();
                return new Response(false, "Failed to save receipt: " + ex.Message);
            }
        }

        public async Task<Response> UpdateReceiptAsync(ReceiptDTO receiptDTO)
        {
            await using var transaction = await _db.Database.BeginTransactionAsync();
            try
            {
                // If the header is missing, the method returns before commit, and disposing the
                // transaction discards the uncommitted work.
                var existing = await _db.voucherHdrs.FindAsync(receiptDTO.voucherhdr.Id);
                if (existing is null)
                    return new Response(false, $"Voucher with Id {receiptDTO.voucherhdr.Id} not found.");

                // These assignments change the tracked header. They are written together with the
                // ledger changes by the single save below.
                existing.VoucherDate = receiptDTO.voucherhdr.VoucherDate;
                existing.EmployeeId = receiptDTO.voucherhdr.EmployeeId;
                existing.CustomerId = receiptDTO.voucherhdr.CustomerId;
                existing.ReceivedAmount = receiptDTO.voucherhdr.ReceivedAmount;
                existing.DiscAmount = receiptDTO.voucherhdr.DiscAmount;
                existing.TotalAmount = receiptDTO.voucherhdr.TotalAmount;
                existing.Remarks = receiptDTO.voucherhdr.Remarks;

                // The receipt's current entries are marked for deletion and replaced with fresh
                // ones further down.
                var existingLedgerLogs = _db.LedgerLogs
                    .Where(l => l.Narration == $"Receipt_{receiptDTO.voucherhdr.Id}");
                _db.LedgerLogs.RemoveRange(existingLedgerLogs);

                // ToList loads and tracks the previously settled entries so the matching step
                // below can find them by Id.
                var existingSettledLogs = _db.LedgerLogs.Where(l => l.Narration == $"Settled_{receiptDTO.voucherhdr.Id}").ToList();
                if (existingSettledLogs.Any())
                {
                    foreach (var entry in existingSettledLogs)
                    {
                        entry.IsSettiled = false;
                        entry.Narration = "";
                    }
                    _db.LedgerLogs.UpdateRange(existingSettledLogs);
                }

                // Entries that appear in both lists are tagged again, through the instance already
                // tracked above. Any entry not in the incoming list keeps the empty narration set above.
                var existingLogs = receiptDTO.ledgerLogs.Select(l => existingSettledLogs.FirstOrDefault(e => e.Id == l.Id) ?? l).ToList();
                // With an empty incoming list, every entry this receipt settled before stays
                // cleared and unsettled.
                if (receiptDTO.ledgerLogs.Any())
                {
                    foreach (var entry in existingLogs)
                    {
                        entry.Narration = $"Settled_{receiptDTO.voucherhdr.Id}";
                        entry.IsSettiled = true;
                    }
                    _db.LedgerLogs.UpdateRange(existingLogs);
                }

               

                // The receipt and discount entries are rebuilt from the incoming values, so their
                // TranDate becomes the current UTC time.
                var ledgerLogs = new List<LedgerLog>();
                ledgerLogs.Add(new LedgerLog
                {
                    TranCode = receiptDTO.voucherhdr.VoucherNo.ToString(),
                    TranType = "Customer Receipt",
                    TranDate = DateTime.UtcNow,
                    Amount = -receiptDTO.voucherhdr.ReceivedAmount,
                    Narration = $"Receipt_{receiptDTO.voucherhdr.Id}",
                    ApplicationUserId = receiptDTO.voucherhdr.CustomerId,
                    DiscCode = receiptDTO.DiscCode
                });
                if (receiptDTO.voucherhdr.DiscAmount > 0)
                {
                    ledgerLogs.Add(new LedgerLog
                    {
                        TranCode = receiptDTO.voucherhdr.VoucherNo.ToString(),
                        TranType = "Customer Discount",
                        TranDate = DateTime.UtcNow,
                        Amount = -receiptDTO.voucherhdr.DiscAmount,
                        Narration = $"Receipt_{receiptDTO.voucherhdr.Id}",
                        ApplicationUserId = receiptDTO.voucherhdr.CustomerId,
                        DiscCode = receiptDTO.DiscCode
                    });
                }
                _db.LedgerLogs.AddRange(ledgerLogs);

                // One save applies the header changes, deletions, resets, re-tags and inserts
                // together before the commit.
                await _db.SaveChangesAsync();
                await transaction.CommitAsync();
                return new Response(true, "Receipt updated successfully.");
            }
            catch (Exception ex)
            {
                await transaction.RollbackAsync();
                return new Response(false, "Failed to update receipt: " + ex.Message);
            }
        }

        /// <summary>
        /// Reverses a receipt: it removes its own ledger entries, releases the entries it settled,
        /// and removes the header, all in one save.
        /// </summary>
        public async Task<Response> DeleteReceiptAsync(int id)
        {
            await using var transaction = await _db.Database.BeginTransactionAsync();
            try
            {
                var hdr = await _db.voucherHdrs.FindAsync(id);
                if (hdr is null)
                    return new Response(false, $"Voucher with Id {id} not found.");

                // Entries tagged "Receipt_{id}" belong to this receipt and are deleted along with
                // it.
                var ledgerLogs = _db.LedgerLogs
                    .Where(l => l.Narration == $"Receipt_{id}");
                _db.LedgerLogs.RemoveRange(ledgerLogs);

                // Entries this receipt settled are kept but cleared, so they count as unsettled
                // again.
                var existingSettled = _db.LedgerLogs
                    .Where(l => l.Narration == $"Settled_{id}").ToList();
                foreach (var entry in existingSettled)
                {
                    entry.IsSettiled = false;
                    entry.Narration = "";
                }
                _db.LedgerLogs.UpdateRange(existingSettled);

                // The header is removed last in the tracked changes. Nothing is written until the
                // single save below.
                _db.voucherHdrs.Remove(hdr);

                await _db.SaveChangesAsync();
                await transaction.CommitAsync();
                return new Response(true, "Receipt deleted successfully.");
            }
            catch (Exception ex)
            {
                // A failure rolls back every change and reports the exception message instead of
                // rethrowing.
                await transaction.RollbackAsync();
                return new Response(false, "Failed to delete receipt: " + ex.Message);
            }
        }

    }
}
