/*
 * Works out how many extra scans a reset option has accrued by a given moment. It steps from From
 * in periods of a day, a week or custom minutes and applies the increment rule once for each
 * period reached. ScanValidator adds the result to a barcode's base limit.
 */
using DorvoTia.Scanning.Models;
using DorvoTia.Scanning.Models.Abstractions;

namespace DorvoTia.Scanning.Extensions
{
	public static class ResetOptionsExtensions
	{
		public static int CalculateAccruedMaxScans(this IResetOption resetOption, DateTime? date = null)
		{
			if (date == null)
			{
				date = DateTime.Now;
			}

			// A null option, a date before From, or a date after To accrues nothing.
			if (resetOption == null || resetOption.From > date || (resetOption.To != null && resetOption.To < date))
			{
				return 0;
			}

			var accruedScans = 0;
			var startDate = resetOption.From;
			var currentDate = startDate.AddMinutes(CalculateFrequencyMins(resetOption));

			// Example: From day 1 at midnight, DAILY, INCREMENT_BY 2, date day 3 at noon: the
			// periods starting on days 1, 2 and 3 add 2 each, giving 6; with ONCE the result is 2.
			while (startDate <= date)
			{
				switch (resetOption.IncrementType)
				{
					case IncrementType.INCREMENT_BY:
						accruedScans += resetOption.IncrementAmount;
						break;

					case IncrementType.SET_TO:
						accruedScans = resetOption.IncrementAmount;
						break;

					case IncrementType.DECREMENT_BY:
						accruedScans -= resetOption.IncrementAmount;
						break;
				}

				if (resetOption.ResetType == ResetType.ONCE)
				{
					break;
				}

				startDate = currentDate;
				currentDate = startDate.AddMinutes(CalculateFrequencyMins(resetOption));
			}

			return accruedScans;
		}

		private static int CalculateFrequencyMins(IResetOption resetOption) => resetOption.FrequencyType switch
		{
			FrequencyType.DAILY => 1440,
			FrequencyType.WEEKLY => 1440 * 7,

			FrequencyType.CUSTOM => resetOption.FrequencyMins.GetValueOrDefault(0) switch
			{
				0 => throw new ArgumentOutOfRangeException("FrequencyMins must be set"),

				_ => resetOption.FrequencyMins.Value
			},

			_ => 0
		};
	}
}
