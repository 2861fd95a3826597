namespace Lorvilio.Mes.DataStore.WemsSinkApiClient;

/// <summary>
/// Routes of the EasyThings sink API, relative to the sink's BaseUrl (ABP style, the tenant goes
/// in the X-Tenant-Id header).
/// </summary>
public static class EasyThingsSinkApiEndpoints
{
    public static class PublishValues
    {
        private const string _base = "api/app/wems-sink";
        public const string PublishDevices = _base + "/devices";
        public const string PublishNumericValues = _base + "/numeric-values";
        public const string PublishGuidValues = _base + "/guid-values";
        public const string PublishDateTimeValues = _base + "/date-time-values";
        public const string PublishStringValues = _base + "/string-values";
        public const string PersistWorkOrder = _base + "/work-orders";
    }
}
