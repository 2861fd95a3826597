using System;
using System.Net.NetworkInformation;

namespace Lorvilio.NightWatch.Models.Charts;

/// <summary>
/// Value equality: a null Index differs from 0; names compare case-sensitively.
/// </summary>
public record ChartDataKey(Guid UnitUid, string ReadingDefinitionName, int? Index = null)
{
}
