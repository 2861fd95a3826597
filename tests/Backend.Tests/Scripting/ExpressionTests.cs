using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Scripting;
using Lorvilio.NightWatch.Scripting.Expressions;
using Xunit;

namespace Backend.Tests.Scripting
{
    // B9 (basic expressions): an expression reading computed from the device's variable readings.
    [Collection("Scripting")]
    public class ExpressionTests
    {
        [Fact]
        public void Expression_reading_is_computed_from_two_variable_readings_in_its_data_type()
        {
            var total = new ReadingDefinition { Name = "Total", Expression = "A * 2 + b;", DataType = NwDataTypes.Double };
            var device = ScriptingDevices.WithVariables(total);
            // The editor check accepts what the run time evaluates.
            Assert.Empty(new SimpleExpressionEvaluator().CompileAll(device));

            using var evaluator = new NwExpressionEvaluator(new DataCollectorConfig(), device, null);
            evaluator.SetVariable("a", 3);
            evaluator.SetVariable("b", 1);

            var value = evaluator.Evaluate(device.AllBasicExpressions().Single());

            Assert.Equal(7d, Assert.IsType<double>(value));
        }

        [Fact]
        public void Expression_without_its_variable_value_fails()
        {
            var total = new ReadingDefinition { Name = "Total", Expression = "a + b;", DataType = NwDataTypes.Double };
            using var evaluator = new NwExpressionEvaluator(new DataCollectorConfig(), ScriptingDevices.WithVariables(total), null);
            evaluator.SetVariable("a", 3);

            Assert.ThrowsAny<Exception>(() => evaluator.Evaluate(total));
        }
    }
}
