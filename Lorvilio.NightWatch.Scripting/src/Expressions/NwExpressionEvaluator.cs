using System;
using System.Collections.Generic;
using CodingSeb.ExpressionEvaluator;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Scripting.Expressions
{
    /// <summary>
    /// Evaluates a device's basic expressions (ReadingDefinition.Expression) at run time. Names in
    /// an expression resolve, case-insensitively, to the values set with SetVariable under the
    /// VariableName of the device's variable readings, the way SimpleExpressionEvaluator.Compile
    /// resolves them to placeholders.
    /// </summary>
    public class NwExpressionEvaluator : IDisposable
    {
        private readonly INightWatchLogger _log;
        private readonly Device _device;

        private readonly Dictionary<string, object> _variables = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

        public NwExpressionEvaluator(DataCollectorConfig config, Device device, INightWatchLogger logger = null)
        {
            _device = device;
            _log = logger ?? NullNightWatchLogger.Instance.ForContext<NwExpressionEvaluator>();
        }

        public void SetVariable(string name, object value)
        {
            _variables[name] = value;
        }

        public void ClearVariables()
        {
            _variables.Clear();
        }

        /// <summary>
        /// Returns the expression's value converted to the reading's CLR type, or null when the
        /// reading has no basic expression. A faulty expression or a missing variable throws.
        /// </summary>
        public object Evaluate(ReadingDefinition rd)
        {
            if (rd == null || !rd.IsBasicExpression)
            {
                return null;
            }

            var evaluator = new ExpressionEvaluator();
            // Names that are not set variables are left to the evaluator (types, constants), so an
            // unknown name fails there.
            evaluator.PreEvaluateVariable += (sender, e) =>
            {
                if (_variables.TryGetValue(e.Name, out var value))
                {
                    e.Value = value;
                }
            };

            object result;
            try
            {
                result = evaluator.ScriptEvaluate(rd.Expression);
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"Can not evaluate expression of reading '{rd.Name}' on device '{_device.Name}'");
                throw;
            }

            var type = rd.DataType.DataCollectorType(_device.DeviceType).Item2;
            if (result == null || type == null || type.IsInstanceOfType(result) || result is not IConvertible)
            {
                return result;
            }

            return Convert.ChangeType(result, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
            _variables.Clear();
        }
    }
}
