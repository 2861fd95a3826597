/*
 * Pairs a signal name with the .NET type of its value and the set of card types it applies to.
 * Equality is by value, so identical entries collapse into one inside a HashSet.
 */
namespace Lorvilio.NightWatch.IoBox.Dcas
{
    public class IoCardSignalDataType
    {
        public HashSet<IoCardTypes> CardTypes { get; private set; }
        public IoCardSignalNames SignalName { get; set; }
        public Type DataType { get; set; }

        public IoCardSignalDataType(IoCardSignalNames signalName, Type dataType, IoCardTypes cardType, params IoCardTypes[] cardTypes)
        {
            this.SignalName = signalName;
            this.DataType = dataType;
            // The single cardType is always added afterwards, so the set is never empty and
            // repeats collapse; for example, (VN, double, D11, D21) yields {D11, D21}.
            this.CardTypes = (cardTypes == null || cardTypes.Length == 0 ? new HashSet<IoCardTypes>() : new HashSet<IoCardTypes>(cardTypes));
            this.CardTypes.Add(cardType);
        }

        public override bool Equals(object obj)
        {
            return obj is IoCardSignalDataType other &&
                   CardTypes.SetEquals(other.CardTypes) &&
                   SignalName == other.SignalName &&
                   EqualityComparer<Type>.Default.Equals(DataType, other.DataType);
        }

        public override int GetHashCode()
        {
            // Card types are sorted before joining, so sets that are equal under SetEquals hash
            // alike whatever order they were added in.
            var joinedCardTypeInts = string.Join(",", this.CardTypes.OrderBy(x => (int)x).Select(x => x.ToString()));
            int hashCode = -1834037221;
            hashCode = hashCode * -1521134295 + joinedCardTypeInts.GetHashCode();
            hashCode = hashCode * -1521134295 + SignalName.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<Type>.Default.GetHashCode(DataType);
            return hashCode;
        }
    }
}
