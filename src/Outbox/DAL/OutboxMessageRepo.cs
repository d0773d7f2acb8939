/*
 * Repository for OutboxMessage over any DbContext, which adds a bounded batch read to the base
 * repository.
 */
using Microsoft.EntityFrameworkCore;
using FenbeRen.Outbox.Core;
using FenbeRen.Zero.DAL;

namespace FenbeRen.Outbox.DAL;

public class OutboxMessageRepo<TDbContext> : EFCoreRepoBase<TDbContext, int, OutboxMessage>, IOutboxMessageRepo where TDbContext : DbContext
{
    public OutboxMessageRepo(TDbContext dbContext) : base(dbContext)
    {
    }

    public async Task<IList<OutboxMessage>> ListTopAsync(int limit)
    {
        // Ordering by Id before Take returns the lowest Ids first, up to limit rows.
        return await _dbContext.Set<OutboxMessage>().OrderBy(i =>i.Id).Take(limit).ToListAsync();
    }
}
