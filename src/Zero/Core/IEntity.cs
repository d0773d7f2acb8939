/*
 * Any entity exposing a read-only key of type TKey.
 */
namespace FenbeRen.Zero.Core;

public interface IEntity<TKey>
{
    TKey Id { get; }
}
