namespace Lorvilio.NightWatch.IoBox.Dcas.Commands
{
    /// <summary>
    /// Mini/midi card work mode, sent as its number in "CW{n}"; the status reports it as "WM=0" or
    /// "WM=1".
    /// </summary>
    public enum IoMiniMidiWorkModes
    {
        Mode0 = 0,
        Mode1 = 1
    }
}
