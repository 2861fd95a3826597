namespace Lorvilio.NightWatch.ActorModel.Config
{
    /// <summary>
    /// Where the REST configuration provider serves the collector configuration and its check
    /// (MD5) endpoint, and how often the check runs.
    /// </summary>
    public class NwConfigProvider
    {
        public string ConfigurationPath { get; set; }

        public string CheckPath { get; set; }

        public int CheckIntervalInSeconds { get; set; } = 60;
    }
}
