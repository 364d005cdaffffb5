/*
 * Whether a reset option applies once or every period.
 */
namespace DorvoTia.Scanning.Models
{
	public enum ResetType
	{
		ONCE = 0,
		INTERVAL = 1,
	}
}
