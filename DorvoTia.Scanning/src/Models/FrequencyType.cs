/*
 * Period length for reset options: one day, seven days, or custom minutes.
 */
namespace DorvoTia.Scanning.Models
{
	public enum FrequencyType
	{
		DAILY = 0,
		WEEKLY = 1,
		CUSTOM = 2,
	}
}
