/*
 * Carries a string reading from an I/O card, tagged with the kind of signal and the card type;
 * both tags are fixed once a constructor sets them.
 */
namespace Lorvilio.NightWatch.IoBox.Dcas
{
    public class IoCardSignal : Signal<string>
    {
        public IoCardSignalTypes SignalType { get; private set; }

        public IoCardTypes CardType { get; private set; }
        
        /// <summary>
        /// Leaves Name null and Index and Position at their default of -1.
        /// </summary>
        public IoCardSignal(SignalSource source, string sender, string value, IoCardSignalTypes signalType, IoCardTypes cardType) :
            base(source, sender, value)
        {
            this.SignalType = signalType;
            this.CardType = cardType;
        }

        public IoCardSignal(SignalSource source, string sender, string name, string value, int? index, int? position, string raw, IoCardSignalTypes signalType, IoCardTypes cardType) :
            base(source, sender, name, value, index, position, raw)
        {
            this.SignalType = signalType;
            this.CardType = cardType;
        }
    }
}
