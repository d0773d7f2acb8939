using Microsoft.EntityFrameworkCore;

namespace FenbeRen.Zero.DAL;

/// <summary>
/// The context whose model is made of the mapping steps registered for it.
/// </summary>
public class AsZeroDbContext : DbContext
{
    protected readonly IEnumerable<DbContextOnModelCreating<AsZeroDbContext>> _onModelCreatings;

    public AsZeroDbContext(DbContextOptions<AsZeroDbContext> options, IEnumerable<DbContextOnModelCreating<AsZeroDbContext>> onModelCreatings) : base(options)
    {
        _onModelCreatings = onModelCreatings;
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        foreach (var onModelCreating in _onModelCreatings.OrderBy(i => i.Order))
        {
            onModelCreating.Configure(modelBuilder);
        }
    }
}
