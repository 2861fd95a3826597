/*
 * Root of the sink configuration types. It holds identity, name, the enabled flag and the type
 * discriminators that subclasses override. NwSinkBaseWithTopics<T> adds a topic list whose element
 * type is chosen by the subclass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;

using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public class NwSinkBase
    {
        /// <summary>
        /// Getter-only with no initializer, so subclasses that don't override it report null.
        /// </summary>
        [Browsable(false)]
        public virtual string type { get; }

        [Browsable(false)]
        public Guid Uid { get; set; }

        /// <summary>
        /// Read-only alias of Uid.
        /// </summary>
        public Guid Id => Uid;
        public string Name { get; set; }

        public Boolean Enabled { get; set; } = true;


        [JsonConverter(typeof(JsonStringEnumConverter))]
        public virtual SinkTypes SinkType { get; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public virtual SinkKinds SinkKind { get; set; }

        public NwSinkBase()
        {
            // Every new instance gets a fresh Guid; deserializing replaces it when the JSON
            // carries a Uid.
            this.Uid = Guid.NewGuid();
        }

        public override string ToString()
        {
            return $"{this.GetType().Name} - Name:{this.Name} Uid:{this.Uid}";
        }

    }

    public abstract class NwSinkBaseWithTopics<T> : NwSinkBase
    {
        [Category("Topics")]
        public virtual List<T> Topics { get; set; } = new List<T>();
    }
}
