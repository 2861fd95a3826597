namespace Lorvilio.NightWatch.Models.Simulation
{
    /// <summary>
    /// Data generator types used for simulation.
    /// </summary>
    public enum NwGeneratorTypes
    {
        /// <summary>
        /// None found.
        /// </summary>
        None = 0,
        /// <summary>
        /// Random number.
        /// </summary>
        RandomNumber = 1,
        /// <summary>
        /// Gaussian number (average).
        /// </summary>
        GaussianNumber = 2,
        /// <summary>
        /// Fixed number.
        /// </summary>
        Number = 3,
        /// <summary>
        /// True/False
        /// </summary>
        Boolean = 4,
        /// <summary>
        /// UUID
        /// </summary>
        Guid = 5,
        /// <summary>
        /// Date And Time
        /// </summary>
        DateTime = 6,
        /// <summary>
        /// String
        /// </summary>
        String = 7,
    }
}
