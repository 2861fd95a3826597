using Lorvilio.Mes.Model.Dto.Counter;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Core
{
    /// <summary>
    /// Turns counter readings into counter slices; Saved is raised for every slice the store returns.
    /// </summary>
    public interface ICounterSliceStateService
    {
        event EventHandler<MesCounterSliceDto> Saved;

        Task SaveSlicesAsync(List<ReadingPayload> readings, DateTimeOffset sliceOnUtc, string? triggeredBy, bool? isUnitOn, CancellationToken cancellationToken = default);
    }
}
