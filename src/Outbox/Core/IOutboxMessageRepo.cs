/*
 * Reads pending outbox messages, capped by a count.
 */
namespace FenbeRen.Outbox.Core;

public interface IOutboxMessageRepo
{
    Task<IList<OutboxMessage>> ListTopAsync(int limit);
}
