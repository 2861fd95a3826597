/*
 * Test production periods are looked up by id or by signal start, created from a reading payload,
 * and updated.
 */
using Lorvilio.Mes.Model.Dto.TestProd;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Model.Stores;

/// <summary>
/// Test production periods of a unit.
/// </summary>
public interface ITestProductionDataStore
{
    Task<MesTestProductionDto> GetByIdAsync(Guid id, CancellationToken cancellationToken = default);

    Task<MesTestProductionDto> GetSignalStartAsync(MesTestProductionGetSignalStartDto input, CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike the alert store, creation takes no unit on/off state, only the reading payload.
    /// </summary>
    Task<MesTestProductionDto> CreateSignalAsync(ReadingPayload input, CancellationToken cancellationToken = default);

    Task<MesTestProductionDto> UpdateAsync(MesTestProductionDto input, CancellationToken cancellationToken = default);
}
