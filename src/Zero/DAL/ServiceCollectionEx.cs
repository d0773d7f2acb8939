using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace FenbeRen.Zero.DAL;

public static class ServiceCollectionEx
{
    /// <summary>
    /// Registers a mapping step of TDbContext that applies the configuration the factory makes.
    /// </summary>
    public static IServiceCollection AddDbContextOnModelCreating<TDbContext, TEntity, TConfiguration>(this IServiceCollection services, Func<TConfiguration> configuration, int order)
        where TDbContext : DbContext
        where TEntity : class
        where TConfiguration : IEntityTypeConfiguration<TEntity>
    {
        return services.AddSingleton(new DbContextOnModelCreating<TDbContext>(modelBuilder => modelBuilder.ApplyConfiguration(configuration()), order));
    }
}
