/*
 * Tests the outbox repositories against an in-memory SQLite database that lives for one test
 * instance. Seed builds a fresh container for a given provider name, creates the schema, writes
 * rows, and hands back a new scope's services. Each test then queries through the repositories and
 * checks the ids, payloads or dates it gets back.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using FenbeRen.One.DAL;
using FenbeRen.Outbox.Core;
using FenbeRen.Zero.DAL;
using Xunit;

namespace FenbeRen.Tests;

public class OutboxDALTests : IDisposable
{
    /// <summary>
    /// An in-memory SQLite database exists only while a connection to it stays open. That is why
    /// this one connection is opened in the constructor and shared by every scope the test creates.
    /// </summary>
    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    public OutboxDALTests() => _connection.Open();

    public void Dispose() => _connection.Dispose();

    // Writes the rows through one scope and reads through a fresh one; no provider caching, so each
    // test gets a model for its provider name.
    private IServiceProvider Seed(string provider, params object[] rows)
    {
        var services = new ServiceCollection()
            .AddDbContext<AsZeroDbContext>(o => o.UseSqlite(_connection).EnableServiceProviderCaching(false))
            .AddOutboxDAL(provider)
            .BuildServiceProvider();
        using (var scope = services.CreateScope())
        {
            var dbContext = scope.ServiceProvider.GetRequiredService<AsZeroDbContext>();
            // The schema is created on the shared connection the first time it is needed.
            dbContext.Database.EnsureCreated();
            dbContext.AddRange(rows);
            dbContext.SaveChanges();
        }
        return services.CreateScope().ServiceProvider;
    }

    private static DateTimeOffset Day(int day) => new(2026, 1, day, 0, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// Ids follow the argument order starting at 1. For example, ProcessedRepo(5, 1, 3, 2) gives id
    /// 1 on day 5, id 2 on day 1, id 3 on day 3 and id 4 on day 2.
    /// </summary>
    private IProcessedOutboxMessageRepo ProcessedRepo(params int[] days) =>
        Seed("Sqlite", days.Select((d, i) => new ProcessedOutboxMessage { Id = i + 1, OccurredOn = Day(d) }).ToArray())
            .GetRequiredService<IProcessedOutboxMessageRepo>();

    [Fact]
    public async Task ListTopAsync_returns_at_most_limit_in_id_order_with_payloads()
    {
        var loop = new Dictionary<string, object> { ["Name"] = "loop" };
        // The dictionary contains itself, so the payload has a reference loop. The test expects it
        // to be stored anyway and its Name to be read back.
        loop["Self"] = loop;
        // Ids are inserted out of order and id 3 is left without a payload, so the expected result
        // has to come from ordering by id.
        var repo = Seed("Sqlite",
            new OutboxMessage { Id = 2, Data = loop },
            new OutboxMessage { Id = 1, OccurredOn = Day(1), Data = new { Amount = 5 } },
            new OutboxMessage { Id = 3 })
            .GetRequiredService<IOutboxMessageRepo>();

        var messages = await repo.ListTopAsync(2);

        // A limit of 2 over ids 2, 1 and 3 must give 1 then 2.
        Assert.Equal(new[] { 1, 2 }, messages.Select(m => m.Id));
        Assert.Equal(Day(1), messages[0].OccurredOn);
        // Payloads come back as JObject rather than as their original types.
        Assert.Equal(5, ((JObject)messages[0].Data)["Amount"]);
        Assert.Equal("loop", ((JObject)messages[1].Data)["Name"]);
    }

    [Fact]
    public async Task NextSegmentsAsync_combines_its_filters_and_caps_at_page_size()
    {
        var repo = ProcessedRepo(1, 2, 3, 4, 5);

        Assert.Equal(2, (await repo.NextSegmentsAsync(2, null, null)).Count);
        // A lastId of 3 keeps ids 3, 4 and 5. They are sorted before comparing, so this check does
        // not depend on row order.
        Assert.Equal(new[] { 3, 4, 5 }, (await repo.NextSegmentsAsync(10, 3, null)).Select(m => m.Id).Order());
        Assert.Equal(new[] { 4 }, (await repo.NextSegmentsAsync(10, 3, 4)).Select(m => m.Id));
        // An id of 2 lies below the lastId of 3. Since both filters must hold at once, nothing
        // matches.
        Assert.Empty(await repo.NextSegmentsAsync(10, 3, 2));
    }

    [Fact]
    public async Task ListBeforeAsync_lists_oldest_ids_before_the_threshold_up_to_limit()
    {
        var messages = await ProcessedRepo(5, 1, 3, 2).ListBeforeAsync(Day(4), 2);

        // Days 1, 3 and 2 fall before day 4, which leaves ids 2, 3 and 4. The two lowest ids, 2
        // and 3, are kept.
        Assert.Equal(new[] { 2, 3 }, messages.Select(m => m.Id));
    }

    [Fact]
    public async Task Provider_without_Sqlite_stores_dates_at_offset_zero()
    {
        // 10:00 at +02:00 is 08:00 UTC, which is the value the assertion below expects.
        var ten = DateTimeOffset.Parse("2026-01-01T10:00+02:00");
        // The provider name is SqlServer, but the connection is still SQLite. This isolates how
        // the provider name alone affects the way dates are stored.
        var services = Seed("SqlServer",
            new OutboxMessage { Id = 1, OccurredOn = ten },
            new ProcessedOutboxMessage { Id = 1, OccurredOn = ten, ProcessedAt = ten });

        var pending = (await services.GetRequiredService<IOutboxMessageRepo>().ListTopAsync(1))[0];
        var processed = (await services.GetRequiredService<IProcessedOutboxMessageRepo>().NextSegmentsAsync(1, null, null))[0];

        Assert.All(new[] { pending.OccurredOn, processed.OccurredOn, processed.ProcessedAt },
            d => Assert.Equal("2026-01-01T08:00:00.0000000+00:00", d.ToString("o")));
    }
}
