/*
 * Area contract exposing an id and whether the area permits pass-out.
 */
namespace DorvoTia.Scanning.Models.Abstractions
{
	public interface IArea
	{
		int Id { get; set; }
		bool IsPassout { get; set; }
	}
}
