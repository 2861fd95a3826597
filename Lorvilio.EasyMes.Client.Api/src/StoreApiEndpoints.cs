/*
 * Holds route strings that callers append to a base URL, one nested class per record kind. Fixed
 * routes are compile-time constants. Routes that need an id or a record kind are methods that
 * format the value into the path. Several constants in a class hold the same string, so the HTTP
 * verb the caller uses is what tells those calls apart.
 */
using Lorvilio.Mes.Model;

namespace Lorvilio.EasyMes.Client.Api;

/// <summary>
/// Routes of the EasyMes store API, relative to the configured BaseUrl (ABP style, the tenant goes
/// in the X-Tenant-Id header).
/// </summary>
public static class StoreApiEndpoints
{
    public static class Alert
    {
        /// <summary>
        /// The Guid is written with its default format, hyphenated hex digits, as the last path
        /// segment.
        /// </summary>
        public static string GetById(Guid id) => $"api/app/core-mes-alert-data/{id}";
    }

    public static class Counter
    {
        /// <summary>
        /// Create_Post and GetAll are the same string, so only the verb of the request separates
        /// the two calls.
        /// </summary>
        public const string Create_Post = "api/app/core-mes-counter-slice-data";
        public const string GetAll = "api/app/core-mes-counter-slice-data";
        public const string GetLast = "api/app/core-mes-counter-slice-data/last";
    }

    public static class Definitions
    {
        public const string Device = "api/app/wems-definitions/device";
        public const string Unit = "api/app/wems-definitions/unit";
        public const string ReadingDef = "api/app/wems-definitions/reading-def";
    }

    public static class Stoppage
    {
        /// <summary>
        /// Because _base is a private const, each route below is concatenated at compile time.
        /// Changing it moves every route of the class.
        /// </summary>
        private const string _base = "api/app/core-mes-stoppage-data";
        /// <summary>
        /// CreateStoppage_Post and UpdateStoppage_Put share this path, as CreateStoppageSlice_Post
        /// and UpdateSlice_Put do further down.
        /// </summary>
        public const string CreateStoppage_Post = _base + "/stoppage";
        public const string UpdateStoppage_Put = _base + "/stoppage";
        public const string CreateSliceFromStoppage_Post = _base + "/slice-from-stoppage";
        public const string CreateStoppageSlice_Post = _base + "/slice";
        public const string UpdateSlice_Put = _base + "/slice";
        public const string GetNextStoppage = _base + "/next-stoppage";
        public const string GetUnfinishedStoppage = _base + "/unfinished-stoppage";
        public const string GetUnfinishedStoppages = _base + "/unfinished-stoppages";
        public const string GetUnfinishedSlice = _base + "/unfinished-slice";
        public const string GetUnfinishedSlices = _base + "/unfinished-slices";
        public const string GetUnfinishedSliceForUnit = _base + "/unfinished-slice-for-unit";
    }

    public static class WorkOrder
    {
        private const string _base = "api/app/core-mes-work-order-data";
        public const string Get = _base + "/open";
        public const string GetCurrent = _base + "/current";
        public const string GetAllUnfinished = _base + "/unfinished";
        public const string GetAnyUnfinished = _base + "/any-unfinished";
        /// <summary>
        /// The id is appended as one more segment after _base, the same shape as Alert.GetById.
        /// </summary>
        public static string GetById(Guid id) => $"{_base}/{id}";
        /// <summary>
        /// Create_Post and Update_Put are both _base itself, so the verb alone chooses between
        /// creating and updating.
        /// </summary>
        public const string Create_Post = _base;
        public const string CreateOrUpdateExternal_Put = _base + "/external";
        public const string Update_Put = _base;
    }

    public static class TestProduction
    {
        private const string _base = "api/app/core-mes-test-production-data";
        /// <summary>
        /// As with WorkOrder.GetById, the Guid becomes the last path segment, and Update_Put is the
        /// bare _base.
        /// </summary>
        public static string GetById(Guid id) => $"{_base}/{id}";
        public const string GetSignalStart = _base + "/signal-start";
        public const string CreateSignal_Post = _base + "/signal";
        public const string Update_Put = _base;
    }

    /// <summary>
    /// State sync of locally stored records: PUT creates or updates (by the DTO's RemoteId),
    /// DELETE removes by remote id.
    /// </summary>
    public static class Sync
    {
        /// <summary>
        /// The enum name is lower-cased with the invariant culture, so a member named AbcDef gives
        /// a route ending in abcdef. A value with no named member would give its number.
        /// </summary>
        public static string For(SyncEntityTypes entityType) => $"api/app/core-mes-sync/{entityType.ToString().ToLowerInvariant()}";
    }
}
