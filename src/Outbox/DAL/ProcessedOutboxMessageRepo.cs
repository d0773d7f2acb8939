/*
 * Repository for ProcessedOutboxMessage that adds paged and age-based reads.
 */
using Microsoft.EntityFrameworkCore;
using FenbeRen.Outbox.Core;
using FenbeRen.Zero.DAL;

namespace FenbeRen.Outbox.DAL;

public class ProcessedOutboxMessageRepo<TDbContext> : EFCoreRepoBase<TDbContext, int, ProcessedOutboxMessage>, IProcessedOutboxMessageRepo
    where TDbContext : DbContext
{
    public ProcessedOutboxMessageRepo(TDbContext dbContext) : base(dbContext)
    {
    }


    /// <summary>
    /// Filters are optional. For example, lastId 5 and pageSize 3 return up to three rows with Id
    /// of at least 5, which includes row 5 itself.
    /// </summary>
    public async Task<IList<ProcessedOutboxMessage>> NextSegmentsAsync(int pageSize, int? lastId, int? id)
    {
        var q = _dbContext.Set<ProcessedOutboxMessage>().AsQueryable();
        if (lastId.HasValue)
        {
            q = q.Where(x => x.Id >= lastId);
        }
        if (id.HasValue)
        {
            q = q.Where(x => x.Id == id);
        }
        // There is no OrderBy, so the database decides which rows Take keeps.
        q = q.Take(pageSize);
        return await q.ToListAsync();
    }

    public async Task<IList<ProcessedOutboxMessage>> ListBeforeAsync(DateTimeOffset threshold, int limit)
    {
        // Keeps rows strictly older than threshold, lowest Id first, and returns at most limit of
        // them.
        return await base.ListAllAsync(q => q.Where(i=>i.OccurredOn < threshold).OrderBy(i=>i.Id).Take(limit));
    }
}
