/*
 * How each reset period changes accrued scans: add, subtract, or overwrite.
 */
namespace DorvoTia.Scanning.Models
{
	public enum IncrementType
	{
		INCREMENT_BY = 0,
		DECREMENT_BY = 1,
		SET_TO = 2,
	}
}
