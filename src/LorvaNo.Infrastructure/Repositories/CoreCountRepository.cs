/*
 * Keeps a single counter row: it reads the first CoreCount row, or creates and saves one with
 * Count 0 when the table is empty, and writes changes back through the shared context.
 */
using Microsoft.EntityFrameworkCore;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using LorvaNo.Infrastructure.Data;

namespace LorvaNo.Infrastructure.Repositories;

public class CoreCountRepository : Repository<CoreCount>, ICoreCountRepository
{
    public CoreCountRepository(ApplicationDbContext context) : base(context)
    {
    }

    public async Task<CoreCount> GetOrCreateCoreCountAsync()
    {
        var coreCount = await _context.CoreCount.FirstOrDefaultAsync();
        if (coreCount == null)
        {
            coreCount = new CoreCount { Count = 0 };
            _context.CoreCount.Add(coreCount);
            await _context.SaveChangesAsync();
        }
        return coreCount;
    }

    /// <summary>
    /// Update marks every property of the entity as modified, so the whole row is written on save.
    /// </summary>
    public async Task UpdateCoreCountAsync(CoreCount coreCount)
    {
        _context.CoreCount.Update(coreCount);
        await _context.SaveChangesAsync();
    }
}
