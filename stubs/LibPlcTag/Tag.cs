// Plain stand-in for a libplctag tag client (libplctag is not served): no real EtherNet/IP-CIP or Modbus protocol.
// The PLC behind gateway "<host>" or "<host>:<port>" is the JSON device image file
//   $LIBPLC_DEVICE_IMAGE_DIR/<host>.json   or   $LIBPLC_DEVICE_IMAGE_DIR/<host>_<port>.json
// of the form
//   { "tags": { "<path>|<name>": "<hex>" } }      e.g. { "tags": { "1,0|Counter": "2A000000", "|hr10": "002A" } }
// (an empty path gives "|<name>"). The value is the tag's raw bytes as hex text (whitespace between bytes allowed),
// for an array all its elements one after another; the caller decodes the data type, the byte order (little-endian
// for Allen-Bradley) and the array elements. Read() reads the file again each time, so an external edit is seen.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LibPlcTag
{
    public class LibPlcTagException : Exception
    {
        public LibPlcTagException(string message)
            : base(message)
        {
        }
    }

    /// <summary>One tag on one PLC: set Gateway, Path and Name, then Read() and GetBuffer().</summary>
    public class Tag
    {
        public const string DirectoryVariable = "LIBPLC_DEVICE_IMAGE_DIR";

        private byte[] _buffer = Array.Empty<byte>();

        /// <summary>"host" or "host:port".</summary>
        public string Gateway { get; set; }

        /// <summary>Route to the CPU, e.g. "1,0"; null or empty when the PLC needs none.</summary>
        public string Path { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Loads the tag's bytes. Throws LibPlcTagException when LIBPLC_DEVICE_IMAGE_DIR is not set, the gateway's image
        /// is missing ("no answer from gateway") or the tag is not in it ("tag not found").
        /// </summary>
        public void Read()
        {
            var dir = Environment.GetEnvironmentVariable(DirectoryVariable);
            if (string.IsNullOrWhiteSpace(dir))
            {
                throw new LibPlcTagException($"{DirectoryVariable} is not set (folder of the LibPlc device images).");
            }

            var file = System.IO.Path.Combine(dir, (Gateway ?? string.Empty).Replace(':', '_') + ".json");
            var key = $"{Path}|{Name}";
            if (Load(file)["tags"]?[key] is not JsonValue hex)
            {
                throw new LibPlcTagException($"Tag not found: '{key}' on gateway {Gateway}.");
            }

            _buffer = Convert.FromHexString(string.Concat(hex.GetValue<string>().Where(c => !char.IsWhiteSpace(c))));
        }

        public Task ReadAsync(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            Read();
            return Task.CompletedTask;
        }

        /// <summary>A copy of the bytes of the last Read (empty before the first).</summary>
        public byte[] GetBuffer() => (byte[])_buffer.Clone();

        private JsonNode Load(string file)
        {
            for (var attempt = 1; ; attempt++)
            {
                if (!File.Exists(file))
                {
                    throw new LibPlcTagException($"No answer from gateway {Gateway}: no device image at '{file}'.");
                }

                try
                {
                    return JsonNode.Parse(File.ReadAllText(file)) ?? new JsonObject();
                }
                catch (Exception ex) when ((ex is IOException || ex is JsonException) && attempt < 5)
                {
                    // The file may be in the middle of being edited.
                    Thread.Sleep(20);
                }
            }
        }
    }
}
