namespace Lorvilio.NightWatch.Models.Charts
{
    /// <summary>
    /// Chart interpolation algorithms.
    /// </summary>
    public enum ChartInterpolationAlgorithms
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,
        /// <summary>
        /// CanonicalSpline
        /// </summary>
        CanonicalSpline = 1,
        /// <summary>
        /// Catmull Rom Spline
        /// </summary>
        CatmullRomSpline = 2,
        /// <summary>
        /// Uniform Catmull Rom Spline
        /// </summary>
        UniformCatmullRomSpline = 3,
        /// <summary>
        /// Chordal Catmull Rom Spline
        /// </summary>
        ChordalCatmullRomSpline = 4,
    }
}
