/*
 * Query input: the base fields plus an optional signal type, measurement unit and index.
 */
namespace Lorvilio.Mes.Model.Dto.Counter;

public class MesCounterSliceGetLastDto : CoreMesBaseDto
{
    public string? SignalType { get; set; }
    public string? MeasurementUnit { get; set; }
    public int? Index { get; set; }
}
