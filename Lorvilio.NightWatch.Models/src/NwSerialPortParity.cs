/*
 * Serial port parity settings, valued 0 to 4, where None uses no parity bit.
 */
namespace Lorvilio.NightWatch.Models
{
    public enum NwSerialPortParity
    {
        None = 0,
        Odd = 1,
        Even = 2,
        Mark = 3,
        Space = 4,
    }
}
