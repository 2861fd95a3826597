// Plain stand-in for the unserved OPC Foundation UA SDK (namespace Opc.Ua): no real OPC UA protocol, only the
// data types the callers name (NodeId, Variant, DataValue, StatusCode(s), Attributes, WriteValue, ReadValueId,
// request/response types, UserIdentity, ServiceResultException), shaped like the SDK's. The session that works
// on them (Opc.Ua.Client.Session) reads and writes a JSON device image; see DeviceImage.cs for its format.
using System.Reflection;

namespace Opc.Ua
{
    /// <summary>Attribute ids (only the value attribute is served).</summary>
    public static class Attributes
    {
        public const uint Value = 13;
    }

    /// <summary>Status code values as the OPC UA specification numbers them (a subset).</summary>
    public static class StatusCodes
    {
        public const uint Good = 0x00000000;
        public const uint Uncertain = 0x40000000;
        public const uint UncertainLastUsableValue = 0x40900000;
        public const uint Bad = 0x80000000;
        public const uint BadUnexpectedError = 0x80010000;
        public const uint BadCommunicationError = 0x80050000;
        public const uint BadTimeout = 0x800A0000;
        public const uint BadSessionClosed = 0x80260000;
        public const uint BadNoCommunication = 0x80310000;
        public const uint BadWaitingForInitialData = 0x80320000;
        public const uint BadNodeIdUnknown = 0x80340000;
        public const uint BadAttributeIdInvalid = 0x80350000;
        public const uint BadTypeMismatch = 0x80740000;
        public const uint BadTcpEndpointUrlInvalid = 0x80830000;
        public const uint BadConfigurationError = 0x80890000;
        public const uint BadNotConnected = 0x808A0000;
        public const uint BadDeviceFailure = 0x808B0000;
        public const uint BadSensorFailure = 0x808C0000;
        public const uint BadOutOfService = 0x808D0000;

        private static readonly Dictionary<string, uint> ByName = typeof(StatusCodes)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.IsLiteral)
            .ToDictionary(f => f.Name, f => (uint)f.GetValue(null));

        /// <summary>The symbolic name of a code, or null when it is not one of the codes above.</summary>
        public static string GetBrowseName(uint code) =>
            ByName.FirstOrDefault(x => x.Value == code).Key;

        /// <summary>Code of a symbolic name or 0x hex text; an unknown name counts by its prefix (Bad…, Uncertain…), else Good.</summary>
        internal static uint FromName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return Good;
            }

            if (ByName.TryGetValue(name.Trim(), out var code))
            {
                return code;
            }

            if (name.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                && uint.TryParse(name.AsSpan(2), System.Globalization.NumberStyles.HexNumber, null, out code))
            {
                return code;
            }

            return name.StartsWith("Bad", StringComparison.OrdinalIgnoreCase) ? Bad
                : name.StartsWith("Uncertain", StringComparison.OrdinalIgnoreCase) ? Uncertain
                : Good;
        }
    }

    public readonly struct StatusCode : IEquatable<StatusCode>
    {
        public StatusCode(uint code)
        {
            Code = code;
        }

        public uint Code { get; }

        public static bool IsGood(StatusCode code) => (code.Code & 0xC0000000) == 0;

        public static bool IsBad(StatusCode code) => (code.Code & 0x80000000) != 0;

        public static bool IsUncertain(StatusCode code) => (code.Code & 0xC0000000) == 0x40000000;

        public static implicit operator StatusCode(uint code) => new StatusCode(code);

        public static explicit operator uint(StatusCode code) => code.Code;

        public static bool operator ==(StatusCode a, StatusCode b) => a.Code == b.Code;

        public static bool operator !=(StatusCode a, StatusCode b) => a.Code != b.Code;

        public static bool operator ==(StatusCode a, uint b) => a.Code == b;

        public static bool operator !=(StatusCode a, uint b) => a.Code != b;

        public bool Equals(StatusCode other) => Code == other.Code;

        public override bool Equals(object obj) =>
            obj is StatusCode s ? s.Code == Code : obj is uint u && u == Code;

        public override int GetHashCode() => Code.GetHashCode();

        public override string ToString() => StatusCodes.GetBrowseName(Code) ?? $"0x{Code:X8}";
    }

    /// <summary>Node id held as its text, e.g. "ns=2;s=Line1.Counter"; nodes match by exact text.</summary>
    public class NodeId : IEquatable<NodeId>
    {
        private readonly string _text;

        public NodeId(string text)
        {
            _text = text ?? string.Empty;
        }

        /// <summary>A string identifier in a namespace: "ns=&lt;index&gt;;s=&lt;value&gt;".</summary>
        public NodeId(string value, ushort namespaceIndex)
            : this($"ns={namespaceIndex};s={value}")
        {
        }

        public static NodeId Parse(string text) => new NodeId(text);

        public bool Equals(NodeId other) => other is not null && other._text == _text;

        public override bool Equals(object obj) => Equals(obj as NodeId);

        public override int GetHashCode() => _text.GetHashCode();

        public static bool operator ==(NodeId a, NodeId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(NodeId a, NodeId b) => !(a == b);

        public override string ToString() => _text;
    }

    public struct Variant
    {
        public Variant(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        public override string ToString() => Value?.ToString() ?? "(null)";
    }

    public class DataValue
    {
        public DataValue()
        {
        }

        public DataValue(Variant value)
        {
            WrappedValue = value;
        }

        public DataValue(Variant value, StatusCode statusCode, DateTime sourceTimestamp, DateTime serverTimestamp)
        {
            WrappedValue = value;
            StatusCode = statusCode;
            SourceTimestamp = sourceTimestamp;
            ServerTimestamp = serverTimestamp;
        }

        public Variant WrappedValue { get; set; }

        /// <summary>The value itself: bool, long, double, string, an array of these, or null.</summary>
        public object Value
        {
            get => WrappedValue.Value;
            set => WrappedValue = new Variant(value);
        }

        public StatusCode StatusCode { get; set; }

        public DateTime SourceTimestamp { get; set; }

        public DateTime ServerTimestamp { get; set; }

        public override string ToString() => $"{WrappedValue} [{StatusCode}] {SourceTimestamp:O}";
    }

    public class ReadValueId
    {
        public NodeId NodeId { get; set; }

        public uint AttributeId { get; set; } = Attributes.Value;
    }

    public class WriteValue
    {
        public NodeId NodeId { get; set; }

        public uint AttributeId { get; set; } = Attributes.Value;

        public DataValue Value { get; set; }
    }

    public class ReadValueIdCollection : List<ReadValueId>
    {
    }

    public class WriteValueCollection : List<WriteValue>
    {
    }

    public class DataValueCollection : List<DataValue>
    {
    }

    public class StatusCodeCollection : List<StatusCode>
    {
    }

    public enum TimestampsToReturn
    {
        Source = 0,
        Server = 1,
        Both = 2,
        Neither = 3
    }

    public class RequestHeader
    {
        public DateTime Timestamp { get; set; }
    }

    /// <summary>Values in the order of the request.</summary>
    public class ReadResponse
    {
        public DataValueCollection Results { get; set; } = new DataValueCollection();
    }

    /// <summary>One status per written value, in the order of the request.</summary>
    public class WriteResponse
    {
        public StatusCodeCollection Results { get; set; } = new StatusCodeCollection();
    }

    /// <summary>A value change of one monitored item.</summary>
    public class MonitoredItemNotification
    {
        public DataValue Value { get; set; }
    }

    public interface IUserIdentity
    {
        string DisplayName { get; }
    }

    /// <summary>Anonymous (parameterless) or user name/password; the stand-in does not check credentials.</summary>
    public class UserIdentity : IUserIdentity
    {
        public UserIdentity()
        {
            DisplayName = "Anonymous";
        }

        public UserIdentity(string username, string password)
        {
            DisplayName = username;
        }

        public string DisplayName { get; }
    }

    public class ServiceResultException : Exception
    {
        public ServiceResultException(StatusCode statusCode, string message = null)
            : base(message ?? statusCode.ToString())
        {
            StatusCode = statusCode;
        }

        public StatusCode StatusCode { get; }
    }
}
