/*
 * Named scan modes with ids 1 to 4; the validator itself works with ScanType, which declares only
 * pass-in and pass-out.
 */
namespace DorvoTia.Scanning.Models
{
	public class ScanMode : Enumeration
	{
		private ScanMode(int value, string name) : base(value, name)
		{
		}

		public static readonly ScanMode PassIn = new(1, "pass_in");
		public static readonly ScanMode PassOut = new(2, "pass_out");
		public static readonly ScanMode Passive = new(3, "passive");
		public static readonly ScanMode ViewOrder = new(4, "view_order");
	}
}
