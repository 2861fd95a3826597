/*
 * Holds a numeric reading's list of NumericReadingValue entries. The UndefinedStoppage factory
 * builds a synthetic stop-signal reading. The Calculate overloads decode 16-bit register arrays,
 * doubles or arbitrary objects and append the result to Values. Each call creates Values only if
 * it is null, so repeated calls accumulate entries rather than replace them.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models
{
    public class NumericReading : DataReading
    {
        public NumericReading(Guid deviceUid, Guid unitUid, string unitName, Guid readingDefinitionUid, string measurementUnit, NwDataTypes dataType, DateTimeOffset receivedOn) : base(deviceUid, unitUid, unitName, readingDefinitionUid, measurementUnit, dataType, receivedOn)
        {
        }

        /// <summary>
        /// start true stores 1 and false stores 0, matching StopStartValue "1" and StopEndValue
        /// "0". The priority is set to the lowest possible int, and DoNotPublishToSinks is set.
        /// </summary>
        public static NumericReading UndefinedStoppage(Guid deviceUid, Guid unitUid, string unitName, bool start, DateTimeOffset receivedOn)
        {
            var reading = new NumericReading(deviceUid, unitUid, unitName, SignalConsts.UndefinedStoppageReadingDefId, string.Empty, NwDataTypes.Int32, receivedOn);
            reading.ReadingDefExtraProps = new ReadingDefinitionExtraProps()
            {
                DoNotPublishToSinks = true,
                SignalTypeEnum = NwSignalTypes.STOP,
                SignalPriority = int.MinValue,
                SignalCategory = "UNPLANNED",
                ProcessOnChange = true,
                StopStartValue = "1",
                StopEndValue = "0"
            };

            // A newly built reading may have null Values, and this keeps any existing entries
            // instead of replacing the list.
            reading.Values = reading.Values ?? new List<DataReadingValue>();
            var value = new NumericReadingValue(SignalConsts.UndefinedStoppageReadingDefId, start ? 1 : 0);
            reading.Values.Add(value);

            return reading;
        }

        public void Calculate(ushort[] registers, int? index = null, long? correlationId = null)
        {
            Values = Values ?? new List<DataReadingValue>();
            // Decoding follows DataType, and a type the switch does not list yields 0.
            var rawValue = DataType.Calculate(registers);
            var value = new NumericReadingValue(ReadingDefUid, rawValue, index, correlationId);
            Values.Add(value);
        }

        public void Calculate(double rawValue, ReadingDefinition def, int? index = null, long? correlationId = null)
        {
            Values = Values ?? new List<DataReadingValue>();
            var value = rawValue.Calculate();
            // The raw number first passes through the identity double Calculate, then through the
            // definition's own Calculate.
            value = def.Calculate(value);
            var readingValue = new NumericReadingValue(ReadingDefUid, value, index, correlationId);
            Values.Add(readingValue);
        }

        public void Calculate(object rawValue, ReadingDefinition def, int? index = null, long? correlationId = null)
        {
            Values = Values ?? new List<DataReadingValue>();
            var rawValueDouble = 0.0;

            if (rawValue != null)
            {
                rawValueDouble = Convert.ToDouble(rawValue);
            }

            var value = rawValueDouble.Calculate();
            value = def.Calculate(value);

            var readingValue = new NumericReadingValue(ReadingDefUid, value, index, correlationId);
            Values.Add(readingValue);
        }
    }
}
