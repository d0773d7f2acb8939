/*
 * Shared converters that the entity configurations use to store DateTimeOffset values.
 */
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace FenbeRen.Outbox.DAL;

public static class ValueConverters
{

    public static DateTimeOffsetToBinaryConverter DateTimeOffsetToBinaryConverter = new DateTimeOffsetToBinaryConverter();
    /// <summary>
    /// Writes keep the same instant at offset zero, for example 10:00+02:00 becomes 08:00+00:00.
    /// Reads are returned unchanged.
    /// </summary>
    public static ValueConverter<DateTimeOffset, DateTimeOffset> ZeroOffsetDateTimeOffsetValueConverter
            = new ValueConverter<DateTimeOffset, DateTimeOffset>(
                src => src.ToOffset(TimeSpan.Zero),
                dst => dst
                );

}
