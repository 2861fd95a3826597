namespace Lorvilio.NightWatch.Models.Charts
{
    /// <summary>
    /// Chart types.
    /// </summary>
    public enum ChartTypes
    {
        /// <summary>
        /// Basic line
        /// </summary>
        Line = 0,
        /// <summary>
        /// Bar vertical
        /// </summary>
        Bar_Vertical = 1,
        /// <summary>
        /// Bar horizontal
        /// </summary>
        Bar_Horizontal = 2,
        /// <summary>
        /// Stepped bar vertical
        /// </summary>
        LinearBar_Vertical = 3,
        /// <summary>
        /// Stepped bar horizontal
        /// </summary>
        LinearBar_Horizontal = 4,
        /// <summary>
        /// Bars vertical (format doesn't permit split bart vertical)
        /// </summary>
        BarSeries_Vertical = 5,
        /// <summary>
        /// Bars horizontal
        /// </summary>
        BarSeries_Horizontal = 6,
        /// <summary>
        /// Stat rectangles.
        /// </summary>
        StatRectangles = 7,
        /// <summary>
        /// Stat rectangles (Transposed).
        /// </summary>
        StatRectangles_Transposed = 8,
    }
}
