/*
 * Defines a data-less message; only its type carries meaning.
 */
namespace Lorvilio.Mes.ActorModel.Messages;

/// <summary>
/// Internal, so only this assembly can create or match it.
/// </summary>
internal record UndefinedStoppageTimerMessage;
