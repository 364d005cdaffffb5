/*
 * The two scan directions; their names are stored in IScan.ScanType.
 */
namespace DorvoTia.Scanning.Models
{
	public class ScanType : Enumeration
	{
		protected ScanType(int value, string name) : base(value, name)
		{
		}

		public static readonly ScanType PassIn = new(1, "pass_in");
		public static readonly ScanType PassOut = new(2, "pass_out");
	}
}
