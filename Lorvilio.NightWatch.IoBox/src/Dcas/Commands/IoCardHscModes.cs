namespace Lorvilio.NightWatch.IoBox.Dcas.Commands
{
    /// <summary>
    /// HSC input multiplier, sent by name as "HSC_{mode}_MODE"; the D2 status reports it as
    /// "HSC_IN=...-X4" or "-X2".
    /// </summary>
    public enum IoCardHscModes
    {
        X2,
        X4
    }
}
