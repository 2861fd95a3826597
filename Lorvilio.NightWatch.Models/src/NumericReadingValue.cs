/*
 * Numeric reading value whose double Value hides the base Value and writes both, plus a running
 * total of residual additions.
 */
using System;
using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models
{
    public class NumericReadingValue : DataReadingValue
    {
        private double _value;

        public new double Value
        {
            get
            {
                return _value;
            }
            protected set
            {
                _value = value;
                base.Value = value;
            }
        }

        public double ResidualValue { get; private set; }

        public bool AlarmMinOccured { get; private set; }
        public bool AlarmMaxOccured { get; private set; }
        /// <summary>
        /// True if either the minimum or the maximum alarm flag is set.
        /// </summary>
        public bool AlarmOccured { get { return AlarmMinOccured || AlarmMaxOccured; } }
        public NumericReadingValue(Guid readingDefinitionUid, double value, int? index = null, long? correlationId = null) : base(readingDefinitionUid, value, index, correlationId)
        {
            Value = value;
        }

        public void AddResidual(double value)
        {
            // Starting at Value 10, AddResidual(2.5) gives ResidualValue 2.5 and Value 12.5, and a
            // second call adds again.
            ResidualValue += value;
            Value += value;
        }
    }
}
