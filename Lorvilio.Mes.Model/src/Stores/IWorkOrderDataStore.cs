/*
 * Work orders are read singly, as the current order, or as unfinished lists. They are created one
 * at a time from a reading payload, or in bulk from external payloads, and updated.
 */
using Lorvilio.Mes.Model.Dto.WorkOrder;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.WorkOrder;

namespace Lorvilio.Mes.Model.Stores;

/// <summary>
/// Work and stock orders, from signals and from external sources.
/// </summary>
public interface IWorkOrderDataStore
{
    Task<MesWorkOrderDto> GetAsync(MesWorkOrderGetDto input, CancellationToken cancellationToken = default);

    Task<MesWorkOrderDto> GetCurrentAsync(MesWorkOrderGetCurrentDto input, CancellationToken cancellationToken = default);

    Task<List<MesWorkOrderDto>> GetAllUnfinishedAsync(MesWorkOrderGetAllUnfinishedDto input, CancellationToken cancellationToken = default);

    /// <summary>
    /// Only tenant and instance narrow this list; no filter DTO is involved.
    /// </summary>
    Task<List<MesWorkOrderDto>> GetAnyUnfinishedAsync(Guid tenantId, Guid instanceId, CancellationToken cancellationToken = default);

    Task<MesWorkOrderDto> GetByIdAsync(Guid id, CancellationToken cancellationToken = default);

    /// <summary>
    /// The reading payload and the create DTO are passed separately.
    /// </summary>
    Task<MesWorkOrderDto> CreateAsync(ReadingPayload input, MesWorkOrderCreateDto dto, CancellationToken cancellationToken = default);

    /// <summary>
    /// This bulk path for external orders returns only a success flag and takes no cancellation
    /// token.
    /// </summary>
    Task<bool> CreateOrUpdateAsync(List<MesExternalWorkOrderPayload> workOrders);

    Task<MesWorkOrderDto> UpdateAsync(MesWorkOrderDto input, CancellationToken cancellationToken = default);
}
