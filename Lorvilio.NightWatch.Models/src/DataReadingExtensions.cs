/*
 * Picks the numeric or variant readings out of a mixed sequence and returns them as a typed list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorvilio.NightWatch.Models
{
	public static class DataReadingExtensions
	{
		public static List<NumericReading> FilterNumericReadings(this IEnumerable<DataReading>? readings, Func<DataReading, bool>? filter = null)
		{
			// The filter is only called on readings of the matching type. A null sequence yields a
			// new empty list instead of null.
			return readings?.Where(c => c is NumericReading && (filter == null || filter(c)))?.Cast<NumericReading>()?.ToList() ?? new List<NumericReading>();
		}
		public static List<VariantReading> FilterVariantReadings(this IEnumerable<DataReading>? readings, Func<DataReading, bool>? filter = null)
		{
			return readings?.Where(c => c is VariantReading && (filter == null || filter(c)))?.Cast<VariantReading>()?.ToList() ?? new List<VariantReading>();
		}
	}
}
