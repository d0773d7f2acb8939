/*
 * A pending outbox event: when it occurred and its untyped payload.
 */
using FenbeRen.Zero.Core;

namespace FenbeRen.Outbox.Core;

public class OutboxMessage : IEntity<int>
{
    public int Id { get; set; }

    public DateTimeOffset OccurredOn { get; set; }

    public object Data { get; set; }
}
