using Lorvilio.Mes.Model.Dto.Counter;

namespace Lorvilio.Mes.Model.Stores;

/// <summary>
/// Current counter status per unit and reading definition.
/// </summary>
public interface ICounterStatusDataStore
{
    Task<MesCounterStatusDto?> CreateOrUpdateAsync(MesCounterStatusCreateOrUpdateDto input, CancellationToken cancellationToken = default);

    Task<MesCounterStatusDto?> GetAsync(MesCounterStatusGetDto input, CancellationToken cancellationToken = default);
}
