/*
 * Tests that DeviceCodeEvaluator compiles a device's advanced code and runs a named method on
 * values set in an NwScriptContext. The code is either a whole user class or a class generated
 * from the AdvancedMethods entries. Each test calls EnsureLoaded to compile before it sets
 * variables and calls ExecuteMethod.
 */
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Scripting;
using Xunit;

namespace Backend.Tests.Scripting
{
    // Advanced methods: C# compiled at run time by DeviceCodeEvaluator and run on variable values.
    [Collection("Scripting")]
    public class DeviceCodeEvaluatorTests
    {
        [Fact]
        public void User_provided_class_method_runs_between_its_hooks_on_the_context_variables()
        {
            var device = ScriptingDevices.WithVariables();
            device.AdvancedExpressionsClass = @"
public class Calc
{
    private double _offset;
    public void BeforeExecute(NwScriptContext ctx) { _offset = 0.5; }
    public double? Total(NwScriptContext ctx) => (int)ctx[""a""] * (double)ctx[""b""] + _offset;
}";
            using var evaluator = new DeviceCodeEvaluator(device);
            using var ctx = new NwScriptContext(new DataCollectorConfig(), device);
            Assert.True(evaluator.EnsureLoaded());

            evaluator.SetVariable(ctx, "a", 4);
            evaluator.SetVariable(ctx, "b", 2.5);

            // 4 * 2.5 + 0.5 = 10.5. The extra 0.5 appears only if BeforeExecute ran before Total,
            // because _offset starts at 0.
            Assert.Equal(10.5, evaluator.ExecuteMethod(ctx, "Total"));
        }

        [Fact]
        public void Generated_class_exposes_variables_as_properties_and_clearing_resets_them()
        {
            var device = ScriptingDevices.WithVariables();
            // With UseMethods set, the evaluator builds its class from AdvancedMethods, and the
            // method body refers to the variables a and b by name.
            device.UseMethods = true;
            device.AdvancedMethods.Add(new DeviceAdvancedMethod { Name = "Total", DataType = NwDataTypes.Double, Code = "return a + b;" });
            using var evaluator = new DeviceCodeEvaluator(device);
            using var ctx = new NwScriptContext(new DataCollectorConfig(), device);
            Assert.True(evaluator.EnsureLoaded());

            evaluator.SetVariable(ctx, "a", 4);
            evaluator.SetVariable(ctx, "b", 2.5);
            // 4 + 2.5 = 6.5. After ClearVariables, the same method returns null instead of a sum.
            Assert.Equal(6.5, evaluator.ExecuteMethod(ctx, "Total"));

            evaluator.ClearVariables(ctx);
            Assert.Null(evaluator.ExecuteMethod(ctx, "Total"));
        }
    }
}
