/*
 * Registers outbox persistence for dependency injection: model-creation hooks that map the outbox
 * and processed-outbox entities into one chosen DbContext type, plus scoped repositories bound to
 * that same context type. The non-generic overload uses AsZeroDbContext. The provider string is
 * handed to both configurations, which pick date storage by it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using FenbeRen.Outbox.Core;
using FenbeRen.Outbox.DAL;
using FenbeRen.Zero.DAL;

namespace FenbeRen.One.DAL;

public static class ServiceCollectionEx
{
    public static IServiceCollection AddOutboxDAL(this IServiceCollection services, string provider) =>
        AddOutboxDAL<AsZeroDbContext>(services, provider);


    public static IServiceCollection AddOutboxDAL<TDbContext>(this IServiceCollection services, string provider) where TDbContext : DbContext
    {
        // Each configuration is built by a factory that captures provider, so the provider given
        // here decides the column conversions when the model is created.
        services.AddDbContextOnModelCreating<TDbContext, OutboxMessage, OutboxMessageEntityTypeConfiguration>(() => new OutboxMessageEntityTypeConfiguration(provider), 1000);
        services.AddDbContextOnModelCreating<TDbContext, ProcessedOutboxMessage, ProcessedOutboxMessageEntityTypeConfiguration>(() => new ProcessedOutboxMessageEntityTypeConfiguration(provider), 1000);

        // repos
        services.AddScoped<IOutboxMessageRepo, OutboxMessageRepo<TDbContext>>();
        services.AddScoped<IProcessedOutboxMessageRepo, ProcessedOutboxMessageRepo<TDbContext>>();

        return services;
    }

}
