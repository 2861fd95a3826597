/*
 * Derives from DataCollectorSettings without adding any members or behaviour.
 */
using Lorvilio.NightWatch.Models;

namespace Lorvilio.NightWatch.DataCollector.MqBroker
{
    public class MqDataCollectorSettings : DataCollectorSettings
    {
        public MqDataCollectorSettings() { }
    }
}
