namespace Lorvilio.NightWatch.Models.Events
{
    /// <summary>
    /// Data reading event handler delegate.
    /// </summary>
    /// <param name="sender">Event sender.</param>
    /// <param name="args">Event args with data reading result.</param>
    public delegate void DataReadingEventHandler(object sender, DataReadingResult args);
    /// <summary>
    /// Error event handler delegate.
    /// </summary>
    /// <param name="sender">Event sender.</param>
    /// <param name="args">Event args with error information.</param>
    public delegate void ErrorHandler(object sender, DataCollectorError args);
}
