using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Xunit;

namespace Backend.Tests.Scripting
{
    // Compiles load the CPU and the collecting test stops the world; run them alone, after the
    // timing-sensitive tests of other areas.
    [CollectionDefinition("Scripting", DisableParallelization = true)]
    public class ScriptingCollection { }

    // One OPC UA device with two variable readings "a" and "b" plus the readings a test adds.
    internal static class ScriptingDevices
    {
        public static Device WithVariables(params ReadingDefinition[] more)
        {
            var unit = new Unit { Name = "U1" };
            unit.ReadingDefinitions.Add(new ReadingDefinition { Name = "A", VariableName = "a", DataType = NwDataTypes.Int32 });
            unit.ReadingDefinitions.Add(new ReadingDefinition { Name = "B", VariableName = "b", DataType = NwDataTypes.Double });
            unit.ReadingDefinitions.AddRange(more);

            var device = new Device { Name = "Press", DeviceType = DataCollectorTypes.OpcUA };
            device.UnitGroups[0].Units.Add(unit);
            return device;
        }
    }
}
