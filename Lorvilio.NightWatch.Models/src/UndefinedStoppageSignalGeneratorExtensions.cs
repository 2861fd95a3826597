/*
 * Runs an optional generator against a reading result. UpdateCache is called before
 * EvaluateUndefinedStoppages, and any returned readings are appended to that same result.
 */
using Lorvilio.NightWatch.Models.Events;

namespace Lorvilio.NightWatch.Models;

public static class UndefinedStoppageSignalGeneratorExtensions
{
    public static void EvaluateUndefinedStoppages(this UndefinedStoppageSignalGenerator? generator, DataReadingResult dataReadingResult)
    {
        if (generator == null)
            return;

        generator.UpdateCache(dataReadingResult);

        var undefinedStoppages = generator.EvaluateUndefinedStoppages();

        // A null or empty result fails this check, so Readings is left untouched.
        if (undefinedStoppages?.Count > 0)
        {
            dataReadingResult.Readings.AddRange(undefinedStoppages);
        }
    }
}
