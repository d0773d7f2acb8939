namespace FenbeRen.Outbox.Core;

/// <summary>
/// Pages and filters processed messages, or lists those before a time.
/// </summary>
public interface IProcessedOutboxMessageRepo
{
    Task<IList<ProcessedOutboxMessage>> NextSegmentsAsync(int pageSize, int? lastId, int? id);

    Task<IList<ProcessedOutboxMessage>> ListBeforeAsync(DateTimeOffset threshold, int limit);
}
