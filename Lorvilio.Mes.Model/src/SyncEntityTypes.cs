namespace Lorvilio.Mes.Model;

/// <summary>
/// Record kinds the state sync knows.
/// </summary>
public enum SyncEntityTypes
{
    Alert,
    CounterSlice,
    CounterStatus,
    Device,
    MesStatus,
    ReadingDefinition,
    Stoppage,
    StoppageSlice,
    TestProduction,
    Unit,
    WorkOrder
}
