/*
 * Carries a single counter reading: an optional index and value, its signal type and measure unit,
 * and the moment it was received in UTC.
 */
using System;
using Lorvilio.NightWatch.Models.Mes;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.Model.Dto.Counter
{
	public class MesCounterDto : CoreMesBaseDto
	{
		public int? Index { get; set; }

		public string SignalType { get; set; }

		public string MeasureUnit { get; set; }

		public double? Value { get; set; }

		public DateTimeOffset ReceivedOnUtc { get; set; }
	}
}
