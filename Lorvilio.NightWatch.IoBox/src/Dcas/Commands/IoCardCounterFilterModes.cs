namespace Lorvilio.NightWatch.IoBox.Dcas.Commands
{
    /// <summary>
    /// Counter filter mode, sent by name as the whole command; the D card status reports it as
    /// "WM=FLT" or "WM=N_FLT".
    /// </summary>
    public enum IoCardCounterFilterModes
    {
        FLT,
        N_FLT
    }
}
