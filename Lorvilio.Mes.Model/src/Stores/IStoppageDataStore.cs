/*
 * Two record levels are declared: stoppages and the slices of a stoppage. Each level can be looked
 * up as one unfinished record through a criteria DTO, or as a list of unfinished records by
 * tenant, instance and an optional unit. Stoppages are created from a reading payload; slices are
 * created either from a stoppage or from their own DTO.
 */
using Lorvilio.Mes.Model.Dto;
using Lorvilio.Mes.Model.Dto.Stoppage;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Model.Stores;

/// <summary>
/// Stoppages and their slices.
/// </summary>
public interface IStoppageDataStore
{
    Task<MesStoppageDto?> GetUnfinishedStoppageAsync(MesStoppageGetUnfinishedDto input, CancellationToken cancellationToken = default);

    /// <summary>
    /// unitUid is nullable, unlike tenantId and instanceId, so it is the only filter that callers
    /// may leave out.
    /// </summary>
    Task<List<MesStoppageDto>> GetUnfinishedStoppagesAsync(Guid tenantId, Guid instanceId, Guid? unitUid, CancellationToken cancellationToken = default);

    Task<MesStoppageDto?> GetNextStoppageAsync(MesStoppageGetNextDto input, CancellationToken cancellationToken = default);

    Task<MesStoppageDto> CreateStoppageAsync(ReadingPayload input, MesStoppageCreateDto dto, CancellationToken cancellationToken = default);

    Task<MesStoppageSliceDto?> GetUnfinishedSliceAsync(MesStoppageGetUnfinishedSliceDto input, CancellationToken cancellationToken = default);

    Task<List<MesStoppageSliceDto>> GetUnfinishedSlicesAsync(Guid tenantId, Guid instanceId, Guid? unitUid, CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike GetUnfinishedSliceAsync, this lookup is declared non-nullable and takes the shared
    /// unit criteria DTO.
    /// </summary>
    Task<MesStoppageSliceDto> GetUnfinishedSliceForUnitAsync(MesUnitCriteriaDto input, CancellationToken cancellationToken = default);

    Task<MesStoppageSliceDto> CreateSliceFromStoppageAsync(MesStoppageSliceCreateFromStoppageDto input, CancellationToken cancellationToken = default);

    Task<MesStoppageSliceDto> CreateStoppageSliceAsync(MesStoppageSliceCreateDto input, CancellationToken cancellationToken = default);

    /// <summary>
    /// Both update methods are declared nullable, so an update can return no record.
    /// </summary>
    Task<MesStoppageSliceDto?> UpdateSliceAsync(MesStoppageSliceDto input, CancellationToken cancellationToken = default);

    Task<MesStoppageDto?> UpdateStoppageAsync(MesStoppageDto input, CancellationToken cancellationToken = default);
}
