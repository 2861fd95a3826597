namespace Lorvilio.NightWatch.IoBox.Dcas.Commands
{
    /// <summary>
    /// Which pulse level a filter time applies to, sent by name in "IN{n}_CF_{type}" and
    /// "IN{n}_CNT_{type}".
    /// </summary>
    public enum IoCardFilterTypes
    {
        ON,
        OFF
    }
}
