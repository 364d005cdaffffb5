/*
 * Rule for accruing extra scans from From until the optional To, at a set frequency, by an
 * increment type and amount.
 */
using System;

namespace DorvoTia.Scanning.Models.Abstractions
{
	public interface IResetOption
	{
		DateTime From { get; set; }
		DateTime? To { get; set; }
		int? FrequencyMins { get; set; }
		int IncrementAmount { get; set; }
		IncrementType IncrementType { get; set; }
		FrequencyType FrequencyType { get; set; }
		ResetType ResetType { get; set; }
	}
}
