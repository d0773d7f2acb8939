/*
 * Maps ProcessedOutboxMessage to its table and chooses storage for both OccurredOn and ProcessedAt
 * by provider name, using the same rule as the outbox-message configuration.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using FenbeRen.Outbox.Core;

namespace FenbeRen.Outbox.DAL;

public class ProcessedOutboxMessageEntityTypeConfiguration : IEntityTypeConfiguration<ProcessedOutboxMessage>{
    
    public ProcessedOutboxMessageEntityTypeConfiguration(string provider) {
        _provider = provider;    
    }

    public string _provider{get;}


    public void Configure(EntityTypeBuilder<ProcessedOutboxMessage> builder){
        builder.ToTable("fenberen_outbox_message_processed");

        // A case-insensitive match means either spelling of Sqlite selects the long encoding for
        // both dates.
        if (_provider.Contains("Sqlite", StringComparison.OrdinalIgnoreCase)){
            builder.Property(d=>d.OccurredOn).HasConversion<long>(ValueConverters.DateTimeOffsetToBinaryConverter);
            builder.Property(d=>d.ProcessedAt).HasConversion<long>(ValueConverters.DateTimeOffsetToBinaryConverter);
        }else{
            // On other providers both dates are shifted to offset zero on write, so stored values
            // share one offset.
            builder.Property(d=>d.OccurredOn).HasConversion(ValueConverters.ZeroOffsetDateTimeOffsetValueConverter);
            builder.Property(d=>d.ProcessedAt).HasConversion(ValueConverters.ZeroOffsetDateTimeOffsetValueConverter);
        }
       
    }
}
