/*
 * Counter slices are read as a filtered list or as the last slice, and created from a create DTO.
 */
using Lorvilio.Mes.Model.Dto.Counter;

namespace Lorvilio.Mes.Model.Stores;

/// <summary>
/// Counter slices of the MES store.
/// </summary>
public interface ICounterSliceDataStore
{
    /// <summary>
    /// GetAll has no Async suffix, but it returns a Task like the other methods.
    /// </summary>
    Task<List<MesCounterSliceDto>> GetAll(MesCounterSliceGetAllDto input, CancellationToken cancellationToken = default);

    Task<MesCounterSliceDto> GetLastAsync(MesCounterSliceGetLastDto input, CancellationToken cancellationToken = default);

    Task<MesCounterSliceDto> CreateSliceAsync(MesCounterSliceCreateDto input, CancellationToken cancellationToken = default);
}
