/*
 * Generic async data access for any class: get by int id (the result may be null), list all,
 * filter by an expression, and add, update or delete one entity.
 */
using System.Linq.Expressions;

namespace LorvaNo.Application.Interfaces;

public interface IRepository<T> where T : class
{
    Task<T?> GetByIdAsync(int id);
    Task<IEnumerable<T>> GetAllAsync();
    Task<IEnumerable<T>> FindAsync(Expression<Func<T, bool>> predicate);
    Task<T> AddAsync(T entity);
    Task UpdateAsync(T entity);
    Task DeleteAsync(T entity);
}
