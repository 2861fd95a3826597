// Plain stand-in for the unserved OPC Foundation UA SDK: the "OPC UA server" is a JSON device image file, no
// real protocol. The endpoint opc.tcp://<host>:<port> (port 4840 when left out) is served by the file
//   $OPCUA_DEVICE_IMAGE_DIR/<host>_<port>.json
// of the form
//   { "nodes": { "<nodeId text>": { "value": <JSON value>, "status": "Good", "sourceTimestamp": "<ISO 8601>" } } }
// - node ids match by exact text, e.g. "ns=2;s=Line1.Counter";
// - "value": true/false -> bool, integral number -> long, other number -> double, string -> string,
//   array -> bool[]/long[]/double[]/string[] (object[] when mixed), null -> null;
//   a bare JSON value in place of the object is short for { "value": <it> };
// - "status": a StatusCodes name ("Good", "Bad", "BadSensorFailure", "UncertainLastUsableValue", ...; an unknown name
//   counts by its prefix Bad/Uncertain; missing = Good);
// - "sourceTimestamp": optional; missing = the file's last write time (UTC).
// Every read and every subscription tick reads the file again, so an external edit reaches the client. A write sets
// "value", "status" (of the written DataValue, Good by default) and "sourceTimestamp" of an existing node and
// replaces the file in one rename; writing an unknown node gives BadNodeIdUnknown and adds nothing.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Opc.Ua
{
    internal static class DeviceImage
    {
        public const string DirectoryVariable = "OPCUA_DEVICE_IMAGE_DIR";

        private static readonly ConcurrentDictionary<string, object> WriteLocks = new ConcurrentDictionary<string, object>();

        public static string PathFor(string endpointUrl)
        {
            if (!Uri.TryCreate(endpointUrl, UriKind.Absolute, out var uri) || uri.Scheme != "opc.tcp" || string.IsNullOrEmpty(uri.Host))
            {
                throw new ServiceResultException(StatusCodes.BadTcpEndpointUrlInvalid, $"Not an opc.tcp://host:port endpoint: '{endpointUrl}'.");
            }

            var dir = Environment.GetEnvironmentVariable(DirectoryVariable);
            if (string.IsNullOrWhiteSpace(dir))
            {
                throw new ServiceResultException(StatusCodes.BadConfigurationError, $"{DirectoryVariable} is not set (folder of the OPC UA device images).");
            }

            return Path.Combine(dir, $"{uri.Host}_{(uri.Port > 0 ? uri.Port : 4840)}.json");
        }

        /// <summary>The "nodes" object of the image; throws BadNotConnected when the file is missing.</summary>
        public static JsonObject LoadNodes(string path)
        {
            return Load(path)["nodes"] as JsonObject ?? new JsonObject();
        }

        public static DataValue ToDataValue(JsonObject nodes, NodeId nodeId, uint attributeId, DateTime fileTimeUtc)
        {
            if (attributeId != Attributes.Value)
            {
                return new DataValue(default, StatusCodes.BadAttributeIdInvalid, default, DateTime.UtcNow);
            }

            if (nodeId is null || !nodes.TryGetPropertyValue(nodeId.ToString(), out var entry))
            {
                return new DataValue(default, StatusCodes.BadNodeIdUnknown, default, DateTime.UtcNow);
            }

            var obj = entry as JsonObject;
            var value = obj != null ? obj["value"] : entry;
            var status = StatusCodes.FromName(obj?["status"]?.GetValue<string>());
            var source = obj?["sourceTimestamp"] is JsonNode ts
                ? DateTime.Parse(ts.GetValue<string>(), null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal)
                : fileTimeUtc;
            return new DataValue(new Variant(ToClr(value)), status, source, DateTime.UtcNow);
        }

        /// <summary>Text of a node's entry, used to see whether it changed since the last look.</summary>
        public static string EntryText(JsonObject nodes, NodeId nodeId) =>
            nodeId is not null && nodes.TryGetPropertyValue(nodeId.ToString(), out var entry) ? entry?.ToJsonString() ?? "null" : null;

        public static StatusCodeCollection Write(string path, IList<WriteValue> values)
        {
            var results = new StatusCodeCollection();
            lock (WriteLocks.GetOrAdd(Path.GetFullPath(path), _ => new object()))
            {
                var image = Load(path);
                var nodes = image["nodes"] as JsonObject;
                foreach (var wv in values)
                {
                    if (wv.AttributeId != Attributes.Value)
                    {
                        results.Add(StatusCodes.BadAttributeIdInvalid);
                        continue;
                    }

                    if (wv.NodeId is null || nodes == null || !nodes.ContainsKey(wv.NodeId.ToString()))
                    {
                        results.Add(StatusCodes.BadNodeIdUnknown);
                        continue;
                    }

                    var dv = wv.Value ?? new DataValue();
                    nodes[wv.NodeId.ToString()] = new JsonObject
                    {
                        ["value"] = JsonSerializer.SerializeToNode(dv.Value),
                        ["status"] = dv.StatusCode.ToString(),
                        ["sourceTimestamp"] = (dv.SourceTimestamp == default ? DateTime.UtcNow : dv.SourceTimestamp.ToUniversalTime()).ToString("O")
                    };
                    results.Add(StatusCodes.Good);
                }

                var temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
                File.WriteAllText(temp, image.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
                File.Move(temp, path, true);
            }

            return results;
        }

        private static JsonNode Load(string path)
        {
            for (var attempt = 1; ; attempt++)
            {
                if (!File.Exists(path))
                {
                    throw new ServiceResultException(StatusCodes.BadNotConnected, $"No OPC UA device image at '{path}'.");
                }

                try
                {
                    return JsonNode.Parse(File.ReadAllText(path)) ?? new JsonObject();
                }
                catch (Exception ex) when ((ex is IOException || ex is JsonException) && attempt < 5)
                {
                    // The file may be in the middle of being replaced or edited.
                    Thread.Sleep(20);
                }
            }
        }

        private static object ToClr(JsonNode node)
        {
            switch (node)
            {
                case null:
                    return null;
                case JsonArray array:
                    var items = array.Select(ToClr).ToArray();
                    if (items.Length > 0 && items.All(x => x is bool)) return items.Cast<bool>().ToArray();
                    if (items.Length > 0 && items.All(x => x is long)) return items.Cast<long>().ToArray();
                    if (items.Length > 0 && items.All(x => x is long || x is double)) return items.Select(Convert.ToDouble).ToArray();
                    if (items.Length > 0 && items.All(x => x is string)) return items.Cast<string>().ToArray();
                    return items;
                case JsonValue value:
                    switch (value.GetValueKind())
                    {
                        case JsonValueKind.True:
                            return true;
                        case JsonValueKind.False:
                            return false;
                        case JsonValueKind.Number:
                            var number = value.GetValue<JsonElement>();
                            return number.TryGetInt64(out var l) ? (object)l : number.GetDouble();
                        case JsonValueKind.String:
                            return value.GetValue<string>();
                        default:
                            return null;
                    }
                default:
                    return node.ToJsonString();
            }
        }
    }
}
