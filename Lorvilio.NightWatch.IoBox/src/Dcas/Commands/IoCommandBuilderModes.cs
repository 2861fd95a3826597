namespace Lorvilio.NightWatch.IoBox.Dcas.Commands
{
    /// <summary>
    /// Unified: the builder keeps one command per key; a later command with the same key replaces
    /// the earlier one.
    /// </summary>
    public enum IoCommandBuilderModes
    {
        Unified
    }
}
