namespace Lorvilio.NightWatch.IoBox.Dcas
{
    /// <summary>
    /// Kind of a parsed field: a "_b" group is a bitmap, an "_i" group an integer, any other a
    /// status. SignalParserIDCards uses the second set of names for the same three kinds.
    /// </summary>
    public enum IoCardSignalTypes
    {
        Bitmap,
        Integer,
        Status,
        Bool = Bitmap,
        Int = Integer,
        SignalContainer = Status
    }
}
