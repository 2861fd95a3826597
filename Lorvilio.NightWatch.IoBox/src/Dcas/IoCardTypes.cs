namespace Lorvilio.NightWatch.IoBox.Dcas
{
    /// <summary>
    /// Card models. The parsers look a card id up with its dash removed ("M2-5" gives M25, "D1-1"
    /// gives D11); an id without a member falls back to D1_1 or MCard. All is the wildcard of
    /// IoCardSignalValueTypeMap.
    /// </summary>
    public enum IoCardTypes
    {
        All = 0,
        D11,
        D21,
        M24,
        M25,
        M32,
        M52,
        MCard,
        D1_1 = D11
    }
}
