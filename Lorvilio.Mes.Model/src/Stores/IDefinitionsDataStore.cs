using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Mes;

namespace Lorvilio.Mes.Model.Stores;

/// <summary>
/// Device, unit and reading definitions, saved from a device model, a reading batch or a whole
/// collector configuration.
/// </summary>
public interface IDefinitionsDataStore
{
    Task<bool> SaveAsync(MesDeviceModelHierarchy? model);

    Task<bool> SaveAsync(DataReadingResult? payload);

    Task<bool> SaveAsync(DataCollectorConfig? config);
}
