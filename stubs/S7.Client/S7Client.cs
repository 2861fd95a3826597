// Plain stand-in for a Siemens S7 PLC client (S7netplus is not served): no real S7 protocol. The PLC at
// <host>:<port> (port 102 by default) is the JSON device image file
//   $S7_DEVICE_IMAGE_DIR/<host>_<port>.json
// of the form
//   { "areas": { "I": "<hex>", "Q": "<hex>", "M": "<hex>", "T": "<hex>", "C": "<hex>", "DB1": "<hex>", "DB<n>": "<hex>" } }
// Each area is its bytes from byte 0 as hex text (whitespace between bytes allowed, e.g. "00 2A FF"); timers and
// counters take 2 bytes each (timer/counter n at bytes 2n, 2n+1). The client only moves raw bytes: the caller
// decodes addresses, bits and S7 data types (big-endian). Every read reads the file again, so an external edit
// is seen at once; WriteBytes rewrites the area in the file (one rename). Rack and slot are kept, not checked.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace S7.Client
{
    /// <summary>S7 memory areas; the values are the S7 area codes (the same as PlcDataTypes in the models).</summary>
    public enum S7Area
    {
        Counter = 28,
        Timer = 29,
        Input = 129,
        Output = 130,
        Memory = 131,
        DataBlock = 132
    }

    public class S7Exception : Exception
    {
        public S7Exception(string message)
            : base(message)
        {
        }
    }

    public class S7Client : IDisposable
    {
        public const string DirectoryVariable = "S7_DEVICE_IMAGE_DIR";

        private static readonly object WriteLock = new object();

        public S7Client(string host, int port = 102, short rack = 0, short slot = 0)
        {
            Host = host;
            Port = port > 0 ? port : 102;
            Rack = rack;
            Slot = slot;
        }

        public string Host { get; }

        public int Port { get; }

        public short Rack { get; }

        public short Slot { get; }

        /// <summary>True after Open; false after Close or once a call found the device image gone.</summary>
        public bool IsConnected { get; private set; }

        /// <summary>Throws S7Exception when S7_DEVICE_IMAGE_DIR is not set or the device image is missing.</summary>
        public void Open()
        {
            Load(ImagePath());
            IsConnected = true;
        }

        public void Close()
        {
            IsConnected = false;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// count bytes from startByte of the area (dbNumber is used only for DataBlock). Throws S7Exception when not
        /// connected, or when the area is not in the image or too short ("address out of range").
        /// </summary>
        public byte[] ReadBytes(S7Area area, int dbNumber, int startByte, int count)
        {
            if (startByte < 0 || count <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count), $"Cannot read {count} bytes from byte {startByte}.");
            }

            var bytes = AreaBytes(Areas(), area, dbNumber);
            if (startByte + count > bytes.Length)
            {
                throw new S7Exception($"Address out of range: {AreaKey(area, dbNumber)} bytes {startByte}..{startByte + count - 1}, the area has {bytes.Length}.");
            }

            return bytes.AsSpan(startByte, count).ToArray();
        }

        /// <summary>Writes the bytes at startByte of the area; same errors as ReadBytes.</summary>
        public void WriteBytes(S7Area area, int dbNumber, int startByte, byte[] value)
        {
            lock (WriteLock)
            {
                var path = ImagePath();
                var image = Call(() => Load(path));
                var areas = image["areas"] as JsonObject ?? new JsonObject();
                var bytes = AreaBytes(areas, area, dbNumber);
                if (startByte < 0 || startByte + value.Length > bytes.Length)
                {
                    throw new S7Exception($"Address out of range: {AreaKey(area, dbNumber)} bytes {startByte}..{startByte + value.Length - 1}, the area has {bytes.Length}.");
                }

                value.CopyTo(bytes, startByte);
                areas[AreaKey(area, dbNumber)] = Convert.ToHexString(bytes);
                var temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
                File.WriteAllText(temp, image.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
                File.Move(temp, path, true);
            }
        }

        private static string AreaKey(S7Area area, int dbNumber) => area switch
        {
            S7Area.Input => "I",
            S7Area.Output => "Q",
            S7Area.Memory => "M",
            S7Area.Timer => "T",
            S7Area.Counter => "C",
            S7Area.DataBlock => $"DB{dbNumber}",
            _ => throw new S7Exception($"Unknown area {(int)area}.")
        };

        private static byte[] AreaBytes(JsonObject areas, S7Area area, int dbNumber)
        {
            var key = AreaKey(area, dbNumber);
            if (areas[key] is not JsonValue hex)
            {
                throw new S7Exception($"Address out of range: the PLC has no area {key}.");
            }

            return Convert.FromHexString(string.Concat(hex.GetValue<string>().Where(c => !char.IsWhiteSpace(c))));
        }

        private JsonObject Areas() => Call(() => Load(ImagePath()))["areas"] as JsonObject ?? new JsonObject();

        private JsonNode Call(Func<JsonNode> action)
        {
            if (!IsConnected)
            {
                throw new S7Exception($"Not connected to the PLC at {Host}:{Port}.");
            }

            try
            {
                return action();
            }
            catch (S7Exception)
            {
                IsConnected = false;
                throw;
            }
        }

        private string ImagePath()
        {
            var dir = Environment.GetEnvironmentVariable(DirectoryVariable);
            if (string.IsNullOrWhiteSpace(dir))
            {
                throw new S7Exception($"{DirectoryVariable} is not set (folder of the S7 device images).");
            }

            return Path.Combine(dir, $"{Host}_{Port}.json");
        }

        private static JsonNode Load(string path)
        {
            for (var attempt = 1; ; attempt++)
            {
                if (!File.Exists(path))
                {
                    throw new S7Exception($"No PLC answers: no S7 device image at '{path}'.");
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
    }
}
