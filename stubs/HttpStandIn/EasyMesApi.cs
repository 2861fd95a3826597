// Stand-in of the EasyMes store API and of its state sync API: only the routes the MES stores
// (Lorvilio.Mes.DataStore.EasyMesApi) and the sync service (Lorvilio.Mes.Sync.EasyMes) call,
// at the paths of Lorvilio.EasyMes.Client.Api.StoreApiEndpoints and the literals in 006. Records
// are held in memory as JSON objects and queried the way the MES database stores query their
// tables; every answer is ABP-style { status: { success }, data }.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace HttpStandIn;

/// <summary>
/// Every route shares the one Records store made in Map, so the data lives only in memory, per
/// mapped app, and starts empty; keys are compared as text without regard to case.
/// </summary>
public static class EasyMesApi
{
    private const string Api = "/api/app/";

    public static void Map(WebApplication app)
    {
        var db = new Records();

        // ---- alerts
        app.MapPost(Api + "core-mes-alert-data/signal", async (HttpRequest r) => Ok(db.Add("alert", FromReading(await Body(r), "value", isArray: false))));
        // Signals and alerts share the "alert" kind; only the isArray flag set by FromReading
        // tells them apart, and both keep the value as text and start at receivedOnUtc.
        app.MapPost(Api + "core-mes-alert-data/alert", async (HttpRequest r) => Ok(db.Add("alert", FromReading(await Body(r), "value", isArray: true))));
        // Finds the first open signal (isArray false) whose five keys equal the query's; a key
        // absent from the query only matches a record where it is missing or null.
        app.MapGet(Api + "core-mes-alert-data/signal-start", (HttpRequest r) => Ok(db.First("alert", x =>
            Same(x, r, "tenantId", "instanceId", "unitUid", "readingDefUid", "index") && Text(x, "isArray") == "false" && Open(x))));
        app.MapGet(Api + "core-mes-alert-data/{id:guid}", (Guid id) => Ok(db.Get("alert", id)));
        // Replaces the whole stored object by id; a body with an unknown id is not added and the
        // answer carries data null.
        app.MapPut(Api + "core-mes-alert-data", async (HttpRequest r) => Ok(db.Replace("alert", await Body(r))));

        // ---- counter slices and counter status
        app.MapPost(Api + "core-mes-counter-slice-data", async (HttpRequest r) => Ok(db.Add("counter-slice", await Body(r))));
        // Latest slice per series of the unit. Slices are grouped by readingDefUid, index,
        // signalType and measureUnit, and the greatest sliceOn wins: reading A kWh slices at 10:00
        // and 10:15 plus one B slice give the 10:15 A slice and the B slice.
        app.MapGet(Api + "core-mes-counter-slice-data", (HttpRequest r) => Ok(db.Where("counter-slice", x => Same(x, r, "tenantId", "instanceId", "unitUid"))
            .GroupBy(x => $"{Text(x, "readingDefUid")}|{Text(x, "index")}|{Text(x, "signalType")}|{Text(x, "measureUnit")}")
            .Select(g => g.OrderByDescending(x => Time(x, "sliceOn")).First()).ToList()));
        // The query parameter is measurementUnit but is compared with the stored measureUnit.
        app.MapGet(Api + "core-mes-counter-slice-data/last", (HttpRequest r) => Ok(db.Where("counter-slice", x =>
                Same(x, r, "tenantId", "instanceId", "unitUid", "readingDefUid", "index") && Text(x, "measureUnit") == Query(r, "measurementUnit"))
            .OrderByDescending(x => Time(x, "sliceOn")).FirstOrDefault()));
        app.MapGet(Api + "core-mes-counter-slice-data/counter-status", (HttpRequest r) => Ok(db.First("counter-status", x =>
            Same(x, r, "tenantId", "instanceId", "unitUid", "readingDefUid", "index", "isPulse") && (Query(r, "id") == null || Same(x, r, "id")))));
        // The body replaces a status only when one with its id and the same tenant, instance,
        // unit, reading and index exists; otherwise it is added, and Add gives it an id if it has
        // none.
        app.MapPut(Api + "core-mes-counter-slice-data/counter-status", async (HttpRequest r) =>
        {
            var body = await Body(r);
            var existing = db.First("counter-status", x => Text(x, "id") == Text(body, "id") && Same(x, body, "tenantId", "instanceId", "unitUid", "readingDefUid", "index"));
            if (existing != null) body["id"] = Text(existing, "id");
            return Ok(existing != null ? db.Replace("counter-status", body) : db.Add("counter-status", body));
        });

        // ---- definitions and ping
        foreach (var kind in new[] { "device", "unit", "reading-def" })
            app.MapPut(Api + "wems-definitions/" + kind, async (HttpRequest r) => Ok(IdOf(db.Upsert(kind, await Body(r), "tenantId", "instanceId", "uid"))));
        app.MapGet(Api + "wems-definitions/ping", () => Ok(new { }));

        // ---- stoppages and stoppage slices
        const string stoppage = Api + "core-mes-stoppage-data/";
        // The stoppage keeps its value as sent, starts at receivedOnUtc with none of its planned
        // duration used, and copies receivedOnSystemTimeUtc; DeepClone is used because a JsonNode
        // may have only one parent.
        app.MapPost(stoppage + "stoppage", async (HttpRequest r) =>
        {
            var body = FromReading(await Body(r), null);
            body["usedPlannedDurationMilliseconds"] = 0;
            body["startedOnSystemTimeUtc"] = body["receivedOnSystemTimeUtc"]?.DeepClone();
            return Ok(db.Add("stoppage", body));
        });
        app.MapPut(stoppage + "stoppage", async (HttpRequest r) => Ok(db.Replace("stoppage", await Body(r))));
        // Unlike unfinished-stoppages, this needs readingDefUid; OfUnit there also lets a query
        // without unitUid list every open stoppage of the instance.
        app.MapGet(stoppage + "unfinished-stoppage", (HttpRequest r) => Ok(db.First("stoppage", x => Same(x, r, "tenantId", "instanceId", "unitUid", "readingDefUid") && Open(x))));
        app.MapGet(stoppage + "unfinished-stoppages", (HttpRequest r) => Ok(db.Where("stoppage", x => OfUnit(x, r) && Open(x))));
        // Planned before unplanned, then highest priority, then earliest start: an unplanned
        // priority-9 stoppage and planned ones of priority 1 and 2 give the planned priority-2
        // one.
        app.MapGet(stoppage + "next-stoppage", (HttpRequest r) => Ok(db.Where("stoppage", x => Same(x, r, "tenantId", "instanceId", "unitUid") && Open(x))
            .OrderByDescending(x => Text(x, "isPlanned") == "true").ThenByDescending(x => Number(x, "priority")).ThenBy(x => Time(x, "startedOnUtc")).FirstOrDefault()));
        // With no stoppage whose id is the body's stoppageId and whose keys match, it answers data
        // null and adds nothing.
        app.MapPost(stoppage + "slice-from-stoppage", async (HttpRequest r) =>
        {
            var body = await Body(r);
            var from = db.First("stoppage", x => Text(x, "id") == Text(body, "stoppageId") && Same(x, body, "tenantId", "instanceId", "unitUid", "readingDefUid"));
            if (from == null) return Ok(null);
            var slice = new JsonObject();
            foreach (var key in new[] { "tenantId", "instanceId", "unitUid", "readingDefUid", "isPlanned", "plannedDurationMilliseconds", "priority", "triggeredBy" })
                slice[key] = from[key]?.DeepClone();
            // Start times from the body win over the stoppage's; the unit-on and test-production
            // flags come only from the body.
            slice["startedOnUtc"] = (body["startedOnUtc"] ?? from["startedOnUtc"])?.DeepClone();
            slice["startedOnSystemTimeUtc"] = (body["startedOnSystemTimeUtc"] ?? from["startedOnSystemTimeUtc"])?.DeepClone();
            slice["durationMilliseconds"] = 0;
            slice["isUnitOn"] = body["isUnitOn"]?.DeepClone();
            slice["isTestProd"] = body["isTestProd"]?.DeepClone();
            return Ok(db.Add("stoppage-slice", slice));
        });
        app.MapPost(stoppage + "slice", async (HttpRequest r) => Ok(db.Add("stoppage-slice", await Body(r))));
        app.MapPut(stoppage + "slice", async (HttpRequest r) => Ok(db.Replace("stoppage-slice", await Body(r))));
        // With receivedOnUtc in the query, only slices started at or before that time count.
        app.MapGet(stoppage + "unfinished-slice", (HttpRequest r) => Ok(db.First("stoppage-slice", x => Same(x, r, "tenantId", "instanceId", "unitUid", "readingDefUid") && Open(x)
            && (Query(r, "receivedOnUtc") == null || Time(x, "startedOnUtc") <= DateTimeOffset.Parse(Query(r, "receivedOnUtc"), CultureInfo.InvariantCulture)))));
        app.MapGet(stoppage + "unfinished-slices", (HttpRequest r) => Ok(db.Where("stoppage-slice", x => OfUnit(x, r) && Open(x))));
        app.MapGet(stoppage + "unfinished-slice-for-unit", (HttpRequest r) => Ok(db.First("stoppage-slice", x => Same(x, r, "tenantId", "instanceId", "unitUid") && Open(x))));

        // ---- system status
        const string state = Api + "core-mes-mes-state/";
        // Each call adds a record, so mes-state entries and heartbeats accumulate and are never
        // replaced.
        app.MapPost(state + "set-mes-started", async (HttpRequest r) => Ok(IdOf(db.Add("mes-state", await Body(r)))));
        app.MapPost(state + "report-heartbeat", async (HttpRequest r) => Ok(IdOf(db.Add("heartbeat", await Body(r)))));
        // The nullable cast makes Max give null, not throw, when the instance has no heartbeat.
        app.MapGet(state + "last-seen-online", (HttpRequest r) => Ok(db.Where("heartbeat", x => Same(x, r, "tenantId", "instanceId"))
            .Select(x => (DateTimeOffset?)Time(x, "time")).Max()));

        // ---- work orders
        const string workOrder = Api + "core-mes-work-order-data";
        // Matches exactly this order number and flags, whereas /current wants open orders carrying
        // a different number.
        app.MapGet(workOrder + "/open", (HttpRequest r) => Ok(db.First("work-order", x => Same(x, r, "tenantId", "instanceId", "unitUid", "readingDefUid", "orderNo", "isStock", "isWorkOrder") && Open(x))));
        app.MapGet(workOrder + "/current", (HttpRequest r) => Ok(db.First("work-order", x => CurrentOrder(x, r))));
        app.MapGet(workOrder + "/unfinished", (HttpRequest r) => Ok(db.Where("work-order", x => CurrentOrder(x, r))));
        app.MapGet(workOrder + "/any-unfinished", (HttpRequest r) => Ok(db.Where("work-order", x => Same(x, r, "tenantId", "instanceId") && Open(x))));
        app.MapGet(workOrder + "/{id:guid}", (Guid id) => Ok(db.Get("work-order", id)));
        // The order number is the reading's value as text (value 4711 becomes orderNo "4711"); the
        // system start time is this server's clock, not the body's.
        app.MapPost(workOrder, async (HttpRequest r) =>
        {
            var body = FromReading(await Body(r), null);
            body["orderNo"] = Text(body, "value");
            body["startedOnSystemTimeUtc"] = DateTimeOffset.UtcNow;
            return Ok(db.Add("work-order", body));
        });
        // The body is a JSON array, each element stored as its own copy; data is true only when
        // the array had at least one element, false for a JSON null body.
        app.MapPut(workOrder + "/external", async (HttpRequest r) =>
        {
            var orders = JsonNode.Parse(await new StreamReader(r.Body).ReadToEndAsync(), Options)?.AsArray();
            foreach (var order in orders ?? new JsonArray())
                db.Add("external-work-order", order!.DeepClone().AsObject());
            return Ok(orders?.Count > 0);
        });
        app.MapPut(workOrder, async (HttpRequest r) => Ok(db.Replace("work-order", await Body(r))));

        // ---- test production
        const string testProd = Api + "core-mes-test-production-data";
        app.MapGet(testProd + "/{id:guid}", (Guid id) => Ok(db.Get("test-production", id)));
        app.MapGet(testProd + "/signal-start", (HttpRequest r) => Ok(db.First("test-production", x => Same(x, r, "tenantId", "instanceId", "unitUid", "index") && Open(x))));
        app.MapPost(testProd + "/signal", async (HttpRequest r) =>
        {
            var body = FromReading(await Body(r), null);
            var value = Text(body, "value");
            // The value becomes a boolean: true for "true" or any non-zero number, so 1 and "2.5"
            // give true while 0, "false" and "on" give false.
            body["value"] = value == "true" || (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) && n != 0);
            return Ok(db.Add("test-production", body));
        });
        app.MapPut(testProd, async (HttpRequest r) => Ok(db.Replace("test-production", await Body(r))));

        // ---- state sync: PUT updates the record with the DTO's remoteId or adds one; DELETE by id
        app.MapPut(Api + "core-mes-sync/{entity}", async (string entity, HttpRequest r) =>
        {
            var body = await Body(r);
            var kind = "sync-" + entity;
            // The record to update is the one whose id equals the DTO's remoteId; a missing
            // remoteId, or one that matches nothing, leads to a new record.
            var existing = Text(body, "remoteId") is { } remoteId ? db.First(kind, x => Text(x, "id") == remoteId) : null;
            // Clearing id makes Add assign a fresh one, so an id the DTO carries is not kept for a
            // new record; an update takes the found record's id.
            body["id"] = existing == null ? null : Text(existing, "id");
            return Ok(IdOf(existing == null ? db.Add(kind, body) : db.Replace(kind, body)));
        });
        // data is true when at least one record had that id.
        app.MapDelete(Api + "core-mes-sync/{entity}/{id:guid}", (string entity, Guid id) => Ok(db.Remove("sync-" + entity, id)));
    }

    /// <summary>The records the stand-in holds, by kind ("alert", "stoppage", "sync-workorder", ...).</summary>
    public class Records
    {
        /// <summary>
        /// Lists are created per kind on first use, and the dictionary and its lists are touched
        /// only under a lock on this dictionary, as requests run concurrently.
        /// </summary>
        private readonly Dictionary<string, List<JsonObject>> _items = new();

        public List<JsonObject> Where(string kind, Func<JsonObject, bool> filter)
        {
            // Copies the matches inside the lock so callers enumerate a snapshot; the JsonObjects
            // themselves are shared, so changing a returned one changes the stored record.
            lock (_items) return List(kind).Where(filter).ToList();
        }

        public JsonObject First(string kind, Func<JsonObject, bool> filter) => Where(kind, filter).FirstOrDefault();

        /// <summary>
        /// Compares exactly with Guid.ToString(), the lowercase hyphenated form, so an id stored in
        /// upper case is not found.
        /// </summary>
        public JsonObject Get(string kind, Guid id) => First(kind, x => Text(x, "id") == id.ToString());

        /// <summary>Adds the record with a new id unless it carries one.</summary>
        public JsonObject Add(string kind, JsonObject item)
        {
            // A missing or null id, or the text of Guid.Empty, is replaced by a new GUID; any
            // other id is kept.
            if (Text(item, "id") is null or "00000000-0000-0000-0000-000000000000") item["id"] = Guid.NewGuid().ToString();
            lock (_items) List(kind).Add(item);
            return item;
        }

        /// <summary>Replaces the record with the same id; null when there is none.</summary>
        public JsonObject Replace(string kind, JsonObject item)
        {
            lock (_items)
            {
                // The whole object is swapped, so fields absent from the new body are gone, not
                // merged.
                var index = List(kind).FindIndex(x => Text(x, "id") == Text(item, "id"));
                if (index < 0) return null;
                List(kind)[index] = item;
                return item;
            }
        }

        /// <summary>Replaces the record with the same keys, or adds it.</summary>
        public JsonObject Upsert(string kind, JsonObject item, params string[] keys)
        {
            // Definitions pass tenantId, instanceId and uid as keys: a second PUT of a device with
            // those same values keeps the first id and overwrites its fields.
            var existing = First(kind, x => Same(x, item, keys));
            if (existing == null) return Add(kind, item);
            item["id"] = Text(existing, "id");
            return Replace(kind, item);
        }

        public bool Remove(string kind, Guid id)
        {
            lock (_items) return List(kind).RemoveAll(x => Text(x, "id") == id.ToString()) > 0;
        }

        /// <summary>
        /// Takes no lock itself; every caller here holds the lock on _items. Even a read adds an
        /// empty list for an unknown kind.
        /// </summary>
        private List<JsonObject> List(string kind)
            => _items.TryGetValue(kind, out var list) ? list : _items[kind] = new List<JsonObject>();
    }

    /// <summary>
    /// Makes key lookups on parsed bodies case-insensitive, so "TenantId" and "tenantId" reach the
    /// same value.
    /// </summary>
    private static readonly JsonNodeOptions Options = new() { PropertyNameCaseInsensitive = true };

    /// <summary>
    /// Every answer reports success, even when data is null because nothing matched.
    /// </summary>
    private static IResult Ok(object data) => Results.Json(new { status = new { success = true }, data });

    private static object IdOf(JsonObject item) => new { id = Text(item, "id") };

    /// <summary>
    /// The body must be a single JSON object, parsed with Options so its key lookups ignore case.
    /// </summary>
    private static async Task<JsonObject> Body(HttpRequest request)
        => JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync(), Options)!.AsObject();

    /// <summary>A record made from a reading the API received: it starts when the reading arrived.</summary>
    private static JsonObject FromReading(JsonObject reading, string valueAsText, bool? isArray = null)
    {
        // Mutates and returns the same object; valueAsText names a key rewritten as text (value
        // 12.5 is stored as "12.5"), and isArray is set only when given.
        reading["startedOnUtc"] = reading["receivedOnUtc"]?.DeepClone();
        if (valueAsText != null) reading[valueAsText] = Text(reading, valueAsText);
        if (isArray != null) reading["isArray"] = isArray;
        return reading;
    }

    private static bool Open(JsonObject item) => Text(item, "endedOnUtc") == null;

    /// <summary>
    /// unitUid narrows the match only when the query has one.
    /// </summary>
    private static bool OfUnit(JsonObject item, HttpRequest request)
        => Same(item, request, "tenantId", "instanceId") && (Query(request, "unitUid") == null || Same(item, request, "unitUid"));

    /// <summary>Open orders of the signal that started by the reading's time and carry another number (any, when blank).</summary>
    private static bool CurrentOrder(JsonObject item, HttpRequest request)
        => Same(item, request, "tenantId", "instanceId", "unitUid", "readingDefUid", "isStock", "isWorkOrder") && Open(item)
           && (string.IsNullOrWhiteSpace(Query(request, "orderNo")) || Text(item, "orderNo") != Query(request, "orderNo"))
           && Time(item, "startedOnUtc") <= DateTimeOffset.Parse(Query(request, "receivedOnUtc"), CultureInfo.InvariantCulture);

    /// <summary>Each key's value in the record equals the query's (a missing one matches null).</summary>
    private static bool Same(JsonObject item, HttpRequest request, params string[] keys)
        => keys.All(k => string.Equals(Text(item, k), Query(request, k), StringComparison.OrdinalIgnoreCase));

    private static bool Same(JsonObject item, JsonObject other, params string[] keys)
        => keys.All(k => string.Equals(Text(item, k), Text(other, k), StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Query keys match without regard to case, the first of repeated values wins, and an absent
    /// key yields null.
    /// </summary>
    private static string Query(HttpRequest request, string key)
        => request.Query.FirstOrDefault(q => string.Equals(q.Key, key, StringComparison.OrdinalIgnoreCase)).Value.FirstOrDefault();

    /// <summary>The value as invariant text (true/false lower case); null for a missing or null value.</summary>
    private static string Text(JsonObject item, string key)
    {
        var node = item[key];
        if (node == null) return null;
        // Booleans give lower-case words; numbers, objects and arrays give their JSON text, so 3
        // gives "3".
        return node.GetValueKind() switch
        {
            JsonValueKind.String => node.GetValue<string>(),
            JsonValueKind.True => "true",
            JsonValueKind.False => "false",
            _ => node.ToJsonString(),
        };
    }

    /// <summary>
    /// A missing time counts as DateTimeOffset.MinValue, so it sorts last when descending and
    /// passes any at-or-before check.
    /// </summary>
    private static DateTimeOffset Time(JsonObject item, string key)
        => Text(item, key) is { } text ? DateTimeOffset.Parse(text, CultureInfo.InvariantCulture) : DateTimeOffset.MinValue;

    /// <summary>
    /// A missing or non-numeric value counts as double.MinValue, so it ranks below any real
    /// priority.
    /// </summary>
    private static double Number(JsonObject item, string key)
        => double.TryParse(Text(item, key), NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : double.MinValue;
}
