using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using LorvaNo.Application.Interfaces;
using LorvaNo.Infrastructure.Data;

namespace LorvaNo.Infrastructure.Repositories;

public class Repository<T> : IRepository<T> where T : class
{
    protected readonly ApplicationDbContext _context;

    public Repository(ApplicationDbContext context)
    {
        _context = context;
    }

    private async Task<TResult> InTurn<TResult>(Func<Task<TResult>> operation)
    {
        var turn = ContextTurns.For(_context);
        await turn.WaitAsync();
        try { return await operation(); }
        finally { turn.Release(); }
    }

    private Task InTurn(Func<Task> operation) => InTurn(async () => { await operation(); return true; });

    public Task<T?> GetByIdAsync(int id) => InTurn(async () => await _context.Set<T>().FindAsync(id));

    public Task<IEnumerable<T>> GetAllAsync() => InTurn<IEnumerable<T>>(async () => await _context.Set<T>().ToListAsync());

    public Task<IEnumerable<T>> FindAsync(Expression<Func<T, bool>> predicate) =>
        InTurn<IEnumerable<T>>(async () => await _context.Set<T>().Where(predicate).ToListAsync());

    public Task<T> AddAsync(T entity) => InTurn(async () =>
    {
        _context.Set<T>().Add(entity);
        await _context.SaveChangesAsync();
        return entity;
    });

    public Task UpdateAsync(T entity) => InTurn(async () =>
    {
        // A detached copy of an entity this context already tracks (GeoManage edits a copy of a
        // listed state) updates the tracked one.
        var tracked = _context.Entry(entity).State == EntityState.Detached ? TrackedWithKeyOf(entity) : null;
        if (tracked != null) tracked.CurrentValues.SetValues(entity);
        else _context.Set<T>().Update(entity);
        await _context.SaveChangesAsync();
    });

    public Task DeleteAsync(T entity) => InTurn(async () =>
    {
        _context.Set<T>().Remove(entity);
        await _context.SaveChangesAsync();
    });

    private Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry<T>? TrackedWithKeyOf(T entity)
    {
        var key = _context.Model.FindEntityType(typeof(T))!.FindPrimaryKey()!.Properties;
        var entry = _context.Entry(entity);
        return _context.ChangeTracker.Entries<T>().FirstOrDefault(e =>
            key.All(p => Equals(e.Property(p.Name).CurrentValue, entry.Property(p.Name).CurrentValue)));
    }
}

/// <summary>
/// A page may start several calls at once on its scoped context (EmployeeCommission pays five
/// employees in parallel), and EF allows one operation at a time per context: the repositories of
/// one context take turns.
/// </summary>
internal static class ContextTurns
{
    private static readonly ConditionalWeakTable<ApplicationDbContext, SemaphoreSlim> Turns = new();

    public static SemaphoreSlim For(ApplicationDbContext context) => Turns.GetValue(context, _ => new SemaphoreSlim(1, 1));
}
