/*
 * Configures the OPC UA sink. It holds a server URL, client settings, and a list of
 * OpcUaWriteValue entries. Each entry maps a source Guid, with an optional index, to a target node
 * id and data type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;

using Lorvilio.NightWatch.Models.OpcUa;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public class OpcUaSinkConfig : NwSinkBase
    {
        public override string type => "opcua_sink";

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkTypes SinkType => SinkTypes.OpcUa;

        /// <summary>
        /// The empty setter discards any assigned or deserialized value, so SinkKind always reads
        /// as Integration.
        /// </summary>
        [Browsable(false)]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkKinds SinkKind { get => SinkKinds.Integration; set { } }

        [Category("Destination")]
        [DisplayName("OPC UA Server Url")]
        public string Url { get; set; }

        [Category("Destination")]
        [DisplayName("OPC UA Client Config")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public OpcUaClientConfig OpcUaClientConfig { get; set; } = new OpcUaClientConfig();
        /// <summary>
        /// Hidden from the property grid but still serialized; starts as an empty list.
        /// </summary>
        [Browsable(false)]
        public List<OpcUaWriteValue> WriteValues { get; set; } = new List<OpcUaWriteValue>();
    }

    public class OpcUaWriteValue
    {
        public Guid SourceUid { get; set; }

        /// <summary>
        /// Nullable, so null means no index was given.
        /// </summary>
        public Int32? SourceIndex { get; set; }

        public string TargetNodeId { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public NwDataTypes TargetDataType { get; set; }
    }
}
