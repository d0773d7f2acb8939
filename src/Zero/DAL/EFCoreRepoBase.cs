/*
 * Base for repositories over one entity set of an EF Core context. Subclasses pass in the context,
 * and ListAllAsync lets each of them shape the query while the base runs it.
 */
using Microsoft.EntityFrameworkCore;
using FenbeRen.Zero.Core;

namespace FenbeRen.Zero.DAL;

public abstract class EFCoreRepoBase<TDbContext, TKey, TEntity>
    where TDbContext : DbContext
    where TEntity : class, IEntity<TKey>
{
    protected readonly TDbContext _dbContext;

    protected EFCoreRepoBase(TDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    /// <summary>
    /// Runs the query shaped from the entity set.
    /// </summary>
    public async Task<IList<TEntity>> ListAllAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> query)
    {
        // The callback receives the whole set and may add filters, ordering or limits. The query
        // runs only at ToListAsync, so those steps execute in the database.
        return await query(_dbContext.Set<TEntity>()).ToListAsync();
    }
}
