/*
 * Holds the name prefixes for MES coordinator, unit, counter-slice, pulse-counter and heartbeat
 * actors, plus the base name for state-sync actors.
 */
namespace Lorvilio.Mes.ActorModel
{
    public class MesConsts {
        public static class Names
        {
            public const string MesDistributedCoordinatorActorPrefix = "mes_dist_coordinator_";
            public const string MesCoordinatorActorPrefix = "mes_coordinator_";
            public const string MesUnitActorPrefix = "mes_unit_";
            public const string MesCounterSliceActorPrefix = "mes_counter_slice_";
            public const string MesPulseCounterActorPrefix = "mes_pulse_counter_";
            /// <summary>
            /// Every state-sync actor name starts with this value, not only the one for system
            /// status; see CreateStateSyncGenericActors.
            /// </summary>
            public const string MesSystemStatusSyncActor = "mes_system_status_sync";

            public const string MesHeartbeatActorPrefix = "mes_heartbeat_";
        }
    }
}
