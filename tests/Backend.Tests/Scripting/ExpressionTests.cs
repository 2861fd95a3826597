using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Scripting.Expressions;
using Xunit;

namespace Backend.Tests.Scripting
{
    // Basic expressions: an expression reading is computed from the device's variable readings, and needs their values.
    [Collection("Scripting")]
    public class ExpressionTests
    {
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
