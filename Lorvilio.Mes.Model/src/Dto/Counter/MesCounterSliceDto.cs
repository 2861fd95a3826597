/*
 * Counter slice DTOs: a shared base holding the previous, current and Value readings, optional
 * anomaly data, unit-on state and timestamps. A create variant reuses the base as is, and a stored
 * variant adds Id, RemoteId and the Purge, Sync and Remove flags.
 */
using System;
namespace Lorvilio.Mes.Model.Dto.Counter
{
  public class MesCounterSliceBaseDto : CoreMesBaseDto
  {
     public int? Index { get; set; }

    public string SignalType { get; set; }

    public string TriggeredBy { get; set; }

    public string MeasureUnit { get; set; }

    public double PrevValue { get; set; }

    public double CurrentValue { get; set; }

    public double Value { get; set; }

    public double? AnomalyPrevValue { get; set; }

    public double? AnomalyValue { get; set; }

    public bool? IsPotentialAnomaly { get; set; }

    public string Hint { get; set; }

    public bool? IsUnitOn { get; set; }

    public DateTimeOffset SliceOn { get; set; }

    public DateTimeOffset ReceivedOn { get; set; }

    public bool ExcludeFromOee { get; set; }
  }

  /// <summary>
  /// Adds no members, so a create request carries no Id or RemoteId.
  /// </summary>
  public class MesCounterSliceCreateDto: MesCounterSliceBaseDto
  {    
  }

  public class MesCounterSliceDto : MesCounterSliceBaseDto {    
    public Guid Id { get; set; }
    public Guid? RemoteId { get; set; }
    public bool Purge { get; set; }
    public bool Sync { get; set; }
    public bool Remove { get; set; }
  }
}
