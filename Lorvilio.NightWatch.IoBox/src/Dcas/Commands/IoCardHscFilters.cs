namespace Lorvilio.NightWatch.IoBox.Dcas.Commands
{
    /// <summary>
    /// HSC input filter, sent as its number in "HSC_FLT=n"; the number is the clock divider.
    /// </summary>
    public enum IoCardHscFilters
    {
        ClockDivide_1 = 1
    }
}
