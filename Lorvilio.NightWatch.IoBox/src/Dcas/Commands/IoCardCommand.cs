/*
 * Holds one string value under a string key, with an integer order.
 */
namespace Lorvilio.NightWatch.IoBox.Dcas.Commands
{
    public class IoCardCommand
    {
        public int Order { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }
    }
}
