/*
 * Signal kinds, with related values grouped in blocks of ten: stops and resets, counts, work order
 * and stock numbers, alerts, stock cycles, and test production.
 */
namespace Lorvilio.NightWatch.Models
{
    public enum NwSignalTypes
    {
        None = 0,
        STATUS = 1,

        STOP = 10,
        PULSE_COUNT_RESET = 11,

        COUNT = 20,
        PULSE_COUNT = 21,
        SCRAP = 22,
        PROD_ERROR = 23,

        WORK_ORDER_NO = 30,
        STOCK_NO = 31,

        ALERT_SIGNAL = 40,
        ALERT_ARRAY = 41,

        STOCK_CYCLE = 50,

        TEST_PROD = 60,
    }
}
