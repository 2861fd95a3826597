/*
 * Holds the NightWatch settings bound from the "NightWatch" section of nightwatchsettings.json or
 * its per-environment variant: the config provider, instance identity, WEMS loader settings,
 * simulation switches and stress-test settings. The file-name constants are fixed at compile time,
 * while EnvFileName is rebuilt on each read.
 */
using System;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.NightWatch.ActorModel.Config
{
    public class NightWatchAppSettings
    {
        #region File name & Section name

        private const string _FileName = "nightwatchsettings";

        /// <summary>
        /// Resolves to "nightwatchsettings.json"; the private base name is shared with EnvFileName
        /// so both files keep the same stem.
        /// </summary>
        public const string FileName = _FileName + ".json";

        public const string SectionName = "NightWatch";

        #endregion


        /// <summary>
        /// For an environment named "Staging" this yields "nightwatchsettings.Staging.json".
        /// </summary>
        public static string EnvFileName => "nightwatchsettings." + Env.EnvironmentName + ".json";


        public NwConfigProvider Provider { get; set; }


        /// <summary>
        /// Stays Guid.Empty unless configuration supplies an id.
        /// </summary>
        public Guid InstanceId { get; set; } = Guid.Empty;

        public string InstanceName { get; set; }


        public WemsConfigLoaderSettings Wems { get; set; }

        /// <summary>
        /// Both flags are nullable, so an absent setting (null) can be told apart from an explicit
        /// false.
        /// </summary>
        public bool? Simulation { get; set; }
        public bool? ForceSimulation { get; set; }


        /// <summary>
        /// Starts as a fresh instance so callers can read its members even when the section omits
        /// StressTest.
        /// </summary>
        public StressTestSettings StressTest { get; set; } = new StressTestSettings();
    }
}
