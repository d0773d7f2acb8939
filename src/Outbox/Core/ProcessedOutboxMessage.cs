using FenbeRen.Zero.Core;

namespace FenbeRen.Outbox.Core;

/// <summary>
/// An outbox event that has been handled, with both of its timestamps.
/// </summary>
public class ProcessedOutboxMessage : IEntity<int>
{
    public int Id { get; set; }

    public DateTimeOffset OccurredOn { get; set; }

    public DateTimeOffset ProcessedAt { get; set; }
}
