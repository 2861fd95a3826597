/*
 * Builds MesDefinitionsCacheItem entries for devices, units and reading definitions, each from
 * either a model or a DTO. Every method concatenates selected fields into a StringBuilder and uses
 * the string's GetHashCode as a fingerprint. Equal field text gives an equal hash, and a changed
 * field normally changes it. The remaining constructor arguments place the entity in a tenant,
 * instance, device, unit and reading-definition hierarchy, with null for levels below the entity.
 * The DTO overloads mirror the model overloads field for field, so both sources of one entity
 * yield the same item shape.
 */
using Lorvilio.NightWatch.Models.Mes;
using System.Text;
using Lorvilio.Mes.Model.Dto.Definitions;
namespace Lorvilio.Mes.Model {
    public static class MesDefinitionsCacheExtensions {
        /// <summary>
        /// Device fields are appended without separators except where AppendLine adds a line break,
        /// so the text serves only as a fingerprint and is not meant to be parsed back. The
        /// device's own Uid fills the device slot.
        /// </summary>
        public static MesDefinitionsCacheItem CreateDeviceCacheItem(this MesDeviceModel model) {
            StringBuilder s = new StringBuilder();
            s.Append(model.TenantId);
            s.Append(model.InstanceId);
            s.Append(model.ConfigUid);
            s.AppendLine(model.Uid.ToString());
            s.AppendLine(model.DataCollectorType.ToString());
            s.Append(model.Name);
            s.Append(model.DisplayText);
            s.AppendLine(model.ExternalId);
            s.AppendLine(model.ExternalGroupCode);

            return new MesDefinitionsCacheItem(
                s.ToString().GetHashCode(), 
                model.TenantId, 
                model.InstanceId, 
                model.Uid, 
                null, 
                null, 
                MesDefCacheItemTypes.Device, 
                null
            );
        }
        
        /// <summary>
        /// Reading .Value throws InvalidOperationException when the DTO's TenantId or InstanceId is
        /// null, because the item needs concrete ids.
        /// </summary>
        public static MesDefinitionsCacheItem CreateDeviceCacheItem(this MesDeviceDto model) {
            StringBuilder s = new StringBuilder();
            s.Append(model.TenantId);
            s.Append(model.InstanceId);
            s.Append(model.ConfigUid);
            s.AppendLine(model.Uid.ToString());
            s.AppendLine(model.DataCollectorType.ToString());
            s.Append(model.Name);
            s.Append(model.DisplayText);
            s.AppendLine(model.ExternalId);
            s.AppendLine(model.ExternalGroupCode);

            return new MesDefinitionsCacheItem(
                s.ToString().GetHashCode(), 
                model.TenantId!.Value, 
                model.InstanceId!.Value, 
                model.Uid, 
                null, 
                null, 
                MesDefCacheItemTypes.Device, 
                null
            );
        }

        /// <summary>
        /// Unlike the device hash, this one leaves out DataCollectorType and DisplayText. DeviceUid
        /// fills the device slot and the unit's Uid fills the unit slot.
        /// </summary>
        public static MesDefinitionsCacheItem CreateUnitCacheItem(this MesUnitModel model) {
            StringBuilder s = new StringBuilder();
            s.Append(model.TenantId);
            s.Append(model.InstanceId);
            s.Append(model.ConfigUid);
            s.Append(model.DeviceUid);
            s.Append(model.Name);
            s.Append(model.ExternalId);
            s.Append(model.ExternalGroupCode);
            s.AppendLine(model.Uid.ToString());

            return new MesDefinitionsCacheItem(
                s.ToString().GetHashCode(), 
                model.TenantId, 
                model.InstanceId, 
                model.DeviceUid, 
                model.Uid, 
                null, 
                MesDefCacheItemTypes.Unit, 
                null
            );
        }
        
        /// <summary>
        /// This follows the same id rule as the device DTO overload: a null TenantId or InstanceId
        /// throws when .Value is read.
        /// </summary>
        public static MesDefinitionsCacheItem CreateUnitCacheItem(this MesUnitDto model) {
            StringBuilder s = new StringBuilder();
            s.Append(model.TenantId);
            s.Append(model.InstanceId);
            s.Append(model.ConfigUid);
            s.Append(model.DeviceUid);
            s.Append(model.Name);
            s.Append(model.ExternalId);
            s.Append(model.ExternalGroupCode);
            s.AppendLine(model.Uid.ToString());

            return new MesDefinitionsCacheItem(
                s.ToString().GetHashCode(), 
                model.TenantId!.Value, 
                model.InstanceId!.Value, 
                model.DeviceUid, 
                model.Uid, 
                null, 
                MesDefCacheItemTypes.Unit, 
                null
            );
        }
        
        
        /// <summary>
        /// Each field goes on its own line. The reading definition's Uid is not in the hash text
        /// and appears only in the item's last id slot.
        /// </summary>
        public static MesDefinitionsCacheItem CreateReadingDefCacheItem(this MesReadingDefModel model) {
            StringBuilder s = new StringBuilder();
            s.Clear();
            s.AppendLine(model.TenantId.ToString());
            s.AppendLine(model.InstanceId.ToString());
            s.AppendLine(model.ConfigUid.ToString());
            s.AppendLine(model.DeviceUid.ToString());
            s.AppendLine(model.UnitUid.ToString());
            s.AppendLine(model.Name);
            s.AppendLine(model.DispayText);
            s.AppendLine(model.ExternalId);
            s.AppendLine(model.ExternalGroupCode);
            // A missing measurement unit hashes as "-" while the item itself keeps null, so in
            // that case the hash text and the stored unit differ.
            s.AppendLine(model.MeasurementUnit ?? "-");

            return new MesDefinitionsCacheItem(
                s.ToString().GetHashCode(), 
                model.TenantId, 
                model.InstanceId, 
                model.DeviceUid, 
                model.UnitUid, 
                model.Uid, 
                MesDefCacheItemTypes.ReadingDefinition, 
                model.MeasurementUnit
            );
        }
        
        /// <summary>
        /// This hashes the same fields as the model overload, reading DisplayText, and throws on a
        /// null TenantId or InstanceId.
        /// </summary>
        public static MesDefinitionsCacheItem CreateReadingDefCacheItem(this MesReadingDefDto model) {
            StringBuilder s = new StringBuilder();
            s.Clear();
            s.AppendLine(model.TenantId.ToString());
            s.AppendLine(model.InstanceId.ToString());
            s.AppendLine(model.ConfigUid.ToString());
            s.AppendLine(model.DeviceUid.ToString());
            s.AppendLine(model.UnitUid.ToString());
            s.AppendLine(model.Name);
            s.AppendLine(model.DisplayText);
            s.AppendLine(model.ExternalId);
            s.AppendLine(model.ExternalGroupCode);
            s.AppendLine(model.MeasurementUnit ?? "-");
            return new MesDefinitionsCacheItem(
                s.ToString().GetHashCode(), 
                model.TenantId!.Value, 
                model.InstanceId!.Value, 
                model.DeviceUid, 
                model.UnitUid, 
                model.Uid, 
                MesDefCacheItemTypes.ReadingDefinition, 
                model.MeasurementUnit
            );
        }
    }

}
