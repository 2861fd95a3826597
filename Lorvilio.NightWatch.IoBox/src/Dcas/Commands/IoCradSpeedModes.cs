namespace Lorvilio.NightWatch.IoBox.Dcas.Commands
{
    /// <summary>
    /// Information speed, sent as its number in "INF_SPEED=n"; the status reports it as INF_SPD
    /// (a bool in IoCardSignalValueTypeMap).
    /// </summary>
    public enum IoCradSpeedModes
    {
        Slow = 0,
        Fast = 1
    }
}
