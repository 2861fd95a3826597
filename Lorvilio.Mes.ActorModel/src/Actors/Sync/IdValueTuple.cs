namespace Lorvilio.Mes.ActorModel.Actors.Sync;

/// <summary>
/// Id and timestamp of an entity waiting to be synced; the sync actors order by Timestamp.
/// </summary>
public record IdValueTuple<TId, TValue>(TId Id, TValue Timestamp);
