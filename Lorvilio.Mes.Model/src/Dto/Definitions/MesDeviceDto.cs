/*
 * Builds device definition records from one of three sources: a single device model, a
 * data-reading result, or every device in a collector config. Each factory copies tenant,
 * instance, config, uid, caption, name and external keys. It stamps InsertedOn from
 * NwTimeService.UtcNow and stores the collector type both as the enum and as its ToString text.
 * Id, RemoteId and the inherited flags stay at their defaults.
 */
using Lorvilio.Mes.Model.Dto;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Mes;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.Model.Dto.Definitions;

public class MesDeviceDto : MesBaseDefinitionDto
{
    /// <summary>
    /// User input caption
    /// </summary>
    public string? DisplayText { get; set; }
    
    /// <summary>
    /// ID of data collector config that processes this device
    /// </summary>
    public new Guid? ConfigUid { get; set; }
    
    /// <summary>
    /// Device UID from config, unique per tenant
    /// </summary>
    public Guid Uid { get; set; }
    
    /// <summary>
    /// Name from config
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Set when a factory builds the record, not copied from the source.
    /// </summary>
    public DateTimeOffset InsertedOn { get; set; }

    public DataCollectorTypes? DataCollectorType { get; set; }
    public string? DataCollectorTypeName { get; set; }

    /// <summary>
    /// Generic so that any MesDeviceModel subtype can be passed, but only MesDeviceModel members
    /// are read.
    /// </summary>
    public static MesDeviceDto Create<T>(T model) where T : MesDeviceModel => new MesDeviceDto
    {
        TenantId = model.TenantId,
        InstanceId = model.InstanceId,
        ConfigUid = model.ConfigUid,
        Uid = model.Uid,

        DisplayText = model.DisplayText,
        Name = model.Name,

        ExternalId = model.ExternalId,
        ExternalGroupCode = model.ExternalGroupCode,

        InsertedOn = NwTimeService.UtcNow,

        DataCollectorType = model.DataCollectorType,
        DataCollectorTypeName = model.DataCollectorType.ToString()
    };

    /// <summary>
    /// Maps the Device-prefixed fields of a reading result onto the device record.
    /// </summary>
    public static MesDeviceDto Create(DataReadingResult model) => new MesDeviceDto
    {
        TenantId = model.TenantId,
        InstanceId = model.InstanceId,
        ConfigUid = model.ConfigUid,
        Uid = model.DeviceUid,

        DisplayText = model.DeviceDisplayText,
        Name = model.DeviceName,

        ExternalId = model.DeviceExternalId,
        ExternalGroupCode = model.DeviceExternalGroupCode,

        InsertedOn = NwTimeService.UtcNow,

        DataCollectorType = model.DataCollectorType,
        DataCollectorTypeName = model.DataCollectorType.ToString()
    };

    /// <summary>
    /// Flattens all device groups into one list and builds one record per device. Tenant, instance,
    /// config uid and collector type come from the config, and the rest comes from each device. For
    /// example, two groups of three devices yield six records, and duplicates are kept.
    /// </summary>
    public static List<MesDeviceDto> Create(DataCollectorConfig config)
    {
        var devices = config.DeviceGroups.SelectMany(x => x.Devices).ToList();
        var result = new List<MesDeviceDto>();

        foreach (var device in devices)
        {
            // UtcNow is read again for each device, so InsertedOn can differ slightly across the
            // list.
            var mes = new MesDeviceDto
            {
                TenantId = config.TenantId,
                InstanceId = config.InstanceId,
                ConfigUid = config.Uid,
                Uid = device.Uid,

                DisplayText = device.DisplayText,
                Name = device.Name,

                ExternalId = device.ExternalId,
                ExternalGroupCode = device.ExternalGroupCode,

                InsertedOn = NwTimeService.UtcNow,

                DataCollectorType = config.Type,
                DataCollectorTypeName = config.Type.ToString()
            };

            result.Add(mes);
        }
        
        return result;
    }
}
