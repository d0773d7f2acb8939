/*
 * Maps OutboxMessage to its table. It stores OccurredOn as a binary long on Sqlite and as a
 * zero-offset value elsewhere, and it stores Data as JSON text.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Newtonsoft.Json;
using FenbeRen.Outbox.Core;

namespace FenbeRen.Outbox.DAL;

public class OutboxMessageEntityTypeConfiguration : IEntityTypeConfiguration<OutboxMessage>
{
    private readonly string provider;

    public OutboxMessageEntityTypeConfiguration(string provider)
    {
        this.provider = provider;
    }

    /// <summary>
    /// Looping references in Data are skipped during serialization instead of raising an error.
    /// </summary>
    static JsonSerializerSettings jsonSerializerSettings = new()
    {
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
    };

    public void Configure(EntityTypeBuilder<OutboxMessage> builder)
    {
        builder.ToTable("fenberen_outbox_message");

        // The same provider rule as ProcessedOutboxMessageEntityTypeConfiguration.
        if (provider.Contains("Sqlite", StringComparison.OrdinalIgnoreCase))
        {
            // The match ignores case, so any provider name containing "sqlite" takes this branch.
            builder.Property(d => d.OccurredOn).HasConversion<long>(ValueConverters.DateTimeOffsetToBinaryConverter);
        }
        else
        {
            builder.Property(d => d.OccurredOn).HasConversion(ValueConverters.ZeroOffsetDateTimeOffsetValueConverter);
        }

        // Reading back uses no target type, so Data comes back as Newtonsoft JSON objects such as
        // JObject, not as its original CLR type.
        builder.Property(d => d.Data).HasConversion(new ValueConverter<object, string>(
            src => JsonConvert.SerializeObject(src, jsonSerializerSettings),
            dst => JsonConvert.DeserializeObject(dst, jsonSerializerSettings)));
    }

}
