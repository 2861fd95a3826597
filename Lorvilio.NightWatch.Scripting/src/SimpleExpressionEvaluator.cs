/*
 * Checks simple expressions against a device's variables with CodingSeb's ExpressionEvaluator and
 * returns an error message for each one that fails. Compile evaluates one expression, while a
 * local handler gives a default value to each referenced device variable that is not itself an
 * expression. CompileAll runs Compile over all of a device's basic expressions and gathers the
 * failures under numbered labels.
 */
using CodingSeb.ExpressionEvaluator;
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Scripting
{
    public class SimpleExpressionEvaluator
    {
        private readonly INightWatchLogger _log;

        public SimpleExpressionEvaluator(INightWatchLogger logger = null)
        {
            _log = logger ?? NullNightWatchLogger.Instance.ForContext<DeviceCodeEvaluator>();
        }

        /// <summary>
        /// Returns null when device or expression is missing or when evaluation succeeds, otherwise
        /// the exception's message.
        /// </summary>
        public string Compile(Device device, string expression)
        {
            if (device == null || string.IsNullOrWhiteSpace(expression))
            {
                return null;
            }

            var allVariables = device.AllVariables();

            var evaluator = new ExpressionEvaluator();
            // The handler runs whenever the evaluator meets a variable name; finally detaches it
            // again.
            evaluator.PreEvaluateVariable += Evaluator_PreEvaluateVariable;

            try
            {
                // The result is discarded; only whether evaluation throws matters.
                evaluator.ScriptEvaluate(expression);
                return null;
            }
            catch (Exception e)
            {
                return e.Message;
            }
            finally
            {
                evaluator.PreEvaluateVariable -= Evaluator_PreEvaluateVariable;
            }

            void Evaluator_PreEvaluateVariable(object sender, VariablePreEvaluationEventArg e)
            {
                // Names match case-insensitively. Variables flagged IsExpression are skipped, so
                // they get no value from this handler, just like unknown names.
                var varValue = allVariables.FirstOrDefault(x =>
                    x.VariableName.Equal_Invariant_CI(e.Name) && !x.IsExpression);

                if (varValue == null)
                {
                    e.CancelEvaluation = true;
                    return;
                }

                // Item2 of the tuple is the CLR type for the variable's data type on this device
                // type.
                var type = varValue.DataType.DataCollectorType(device.DeviceType).Item2;

                // Added once per name, so a repeated reference keeps the first value. Strings get
                // an empty string because string has no parameterless constructor; other types get
                // Activator's default instance, such as 0 for int.
                if (!evaluator.Variables.ContainsKey(e.Name))
                {
                    if (type == typeof(string))
                    {
                        evaluator.Variables.Add(e.Name, string.Empty);
                    }
                    else
                    {
                        evaluator.Variables.Add(e.Name, Activator.CreateInstance(type));
                    }
                }

            }
        }

        public Dictionary<string, string> CompileAll(Device device)
        {
            var result = new Dictionary<string, string>();

            var exps = device.AllBasicExpressions();

            // Counts failures only, so labels run 1, 2, 3 over the failing expressions whatever
            // their positions, and keys never collide.
            int i = 1;
            foreach (var readingDef in exps)
            {
                var incorrectMsg = Compile(device, readingDef.Expression);
                if (!string.IsNullOrWhiteSpace(incorrectMsg))
                {
                    var info = $"{i} - ReadingDef:'{readingDef.Name}' | Device:'{device.Name}'";
                    result.Add(info, incorrectMsg);
                    i++;
                }
            }

            // Empty when every expression evaluates without error.
            return result;
        }
    }
}
