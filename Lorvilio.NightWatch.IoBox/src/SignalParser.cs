/*
 * Contract for parsers that check whether raw text can be parsed and turn it into signals.
 */
namespace Lorvilio.NightWatch.IoBox
{
    public abstract class SignalParser
    {
        public abstract bool CanParse(string data);

        public abstract List<Signal> Parse(SignalSource source, string sender, string data);

        public abstract List<Signal> Parse(string data);
    }
}
