/*
 * Sets up a service container with an SQLite-backed AsZeroDbContext and the outbox data layer,
 * then recreates the database file. It seeds two pending and three processed messages and reads
 * them back through the two repository interfaces, printing each one. The rows must be saved
 * before any of the reads run.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using FenbeRen.One.DAL;
using FenbeRen.Outbox.Core;
using FenbeRen.Zero.DAL;

// Usage: dotnet run --project example [path of the SQLite file, outbox.db by default]
var path = args.Length > 0 ? args[0] : "outbox.db";
var services = new ServiceCollection()
    .AddDbContext<AsZeroDbContext>(o => o.UseSqlite($"Data Source={path}"))
    .AddOutboxDAL("Sqlite")
    .BuildServiceProvider();

using var scope = services.CreateScope();
var dbContext = scope.ServiceProvider.GetRequiredService<AsZeroDbContext>();
// Deleting first means each run starts from an empty file, so rows from earlier runs never mix
// into the output.
dbContext.Database.EnsureDeleted();
dbContext.Database.EnsureCreated();

var now = DateTimeOffset.UtcNow;
// No Id is set, so the database assigns the keys on save. The anonymous object and the plain
// string show that Data accepts any shape.
dbContext.AddRange(
    new OutboxMessage { OccurredOn = now, Data = new { OrderId = 42, Amount = 9.5 } },
    new OutboxMessage { OccurredOn = now.AddMinutes(1), Data = "order 42 shipped" },
    new ProcessedOutboxMessage { OccurredOn = now.AddDays(-30), ProcessedAt = now.AddDays(-30) },
    new ProcessedOutboxMessage { OccurredOn = now.AddDays(-10), ProcessedAt = now.AddDays(-9) },
    new ProcessedOutboxMessage { OccurredOn = now.AddDays(-1), ProcessedAt = now });
await dbContext.SaveChangesAsync();
// Forget the written objects, so that what follows is read back from the file.
dbContext.ChangeTracker.Clear();

foreach (var m in await scope.ServiceProvider.GetRequiredService<IOutboxMessageRepo>().ListTopAsync(10))
{
    // Data is typed object, so it is turned back into JSON text for printing.
    Console.WriteLine($"pending {m.Id}: occurred {m.OccurredOn:o}, data {JsonConvert.SerializeObject(m.Data)}");
}

var processedRepo = scope.ServiceProvider.GetRequiredService<IProcessedOutboxMessageRepo>();
// With both filters null, only the page size of 10 limits the result.
foreach (var m in await processedRepo.NextSegmentsAsync(10, null, null))
{
    Console.WriteLine($"processed {m.Id}: occurred {m.OccurredOn:o}, processed {m.ProcessedAt:o}");
}
// The threshold is seven days before now, so the rows that occurred 30 and 10 days ago fall below
// it and the one from a day ago does not.
foreach (var m in await processedRepo.ListBeforeAsync(now.AddDays(-7), 10))
{
    Console.WriteLine($"to purge (occurred over 7 days ago) {m.Id}: occurred {m.OccurredOn:o}");
}
