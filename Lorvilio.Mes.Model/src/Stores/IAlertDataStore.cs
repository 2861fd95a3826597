/*
 * Alert lookups by id or by the open signal start, creation from a reading payload as either a
 * signal or an alert, and updates. The lookups and UpdateAsync are declared nullable, so callers
 * must handle a null result.
 */
using Lorvilio.Mes.Model.Dto.Alert;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Model.Stores;

/// <summary>
/// Alert records of the MES store (database or EasyMES API).
/// </summary>
public interface IAlertDataStore
{
    Task<MesAlertDto?> GetByIdAsync(Guid id, CancellationToken cancellationToken = default);

    Task<MesAlertDto?> GetSignalStartAsync(MesAlertGetSignalStartDto input, CancellationToken cancellationToken = default);

    /// <summary>
    /// isUnitOn is a nullable bool, so callers may pass no unit state at all.
    /// </summary>
    Task<MesAlertDto> CreateSignalAsync(ReadingPayload input, bool? isUnitOn, CancellationToken cancellationToken = default);

    Task<MesAlertDto> CreateAlertAsync(ReadingPayload input, bool? isUnitOn, CancellationToken cancellationToken = default);

    Task<MesAlertDto?> UpdateAsync(MesAlertDto input, CancellationToken cancellationToken = default);
}
