/*
 * Models one reading from a signal source. The non-generic base carries the metadata and exposes
 * the value as an object, while Signal<T> stores the typed value behind it. Code holding signals
 * of mixed value types can read or set them through ValueUntyped and check RealValueType.
 */
namespace Lorvilio.NightWatch.IoBox
{
    public abstract class Signal
    {
        public string Name { get; set; }

        public string Raw { get; set; }

        public string Sender { get; protected set; }

        public SignalSource Source { get; protected set; }

        /// <summary>
        /// No constructor sets this, so it stays default(DateTimeOffset) until assigned.
        /// </summary>
        public DateTimeOffset ReceivedOnUtc { get; set; }

        /// <summary>
        /// Nullable but defaulting to -1: constructors that take index and position may set null,
        /// while the others keep -1.
        /// </summary>
        public int? Index { get; set; } = -1;

        public int? Position { get; set; } = -1;

        public int ValueRank { get; set; } = -1;

        public override string ToString()
        {
            // Source may be null; the null-conditional then prints an empty name instead of
            // throwing.
            return $"Source: {Source?.Name} | Sender: {Sender} | Name: {Name}, Value:{ValueUntyped} " +
                $"(Index: {Index} Position: {Position}) Raw: {Raw}'";
        }

        protected Signal() { }

        public abstract Type RealValueType { get; }

        public abstract object ValueUntyped { get; set; }
    }

    public class Signal<T> : Signal
    {
        public Signal(SignalSource source, string sender, T value)
        {
            this.Source = source;
            this.Sender = sender;
            this.Value = value;
        }

        public Signal(SignalSource source, string sender, string name, T value, int? index, int? position, string raw)
        {
            this.Sender = sender;
            this.Source = source;
            this.Name = name;
            this.Value = value;
            this.Index = index;
            this.Position = position;
            this.Raw = raw;
        }

        public Signal(SignalSource source, string sender, string name, T value, string raw)
        {
            this.Sender = sender;
            this.Source = source;
            this.Name = name;
            this.Value = value;
            this.Raw = raw;
        }

        public Signal(SignalSource source, string sender, string name, T value)
        {
            this.Sender = sender;
            this.Source = source;
            this.Name = name;
            this.Value = value;
        }

        public T Value { get; set; }

        public override Type RealValueType => typeof(T);

        public override object ValueUntyped 
        { 
            get => this.Value; 
            // The cast throws InvalidCastException for a value of another type, and
            // NullReferenceException for null when T is a value type.
            set => this.Value = (T)value; 
        }
    }
}
