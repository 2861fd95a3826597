/*
 * One energy reading for a device and unit, with its measurement unit, an optional mode reading
 * and a local receive time.
 */
using System;

using Shouldly;

namespace Lorvilio.NightWatch.Models
{

    public class DcasEnergyValue
    {
        public DcasEnergyValueKey Key { get; set; }
        public double EnergyValue { get; set; }
        public string EnergyMeasurementUnit { get; set; }
        public double? EnergyModeValue { get; set; }
        public DateTimeOffset ReceivedOnLocal { get; set; }
    }

}
