/*
 * Display size in character columns and rows, used for validation and padding.
 */
namespace Albeno.Displays.Ocd.Client
{
	public interface IDisplayInfo
	{
		int Columns { get; }
		int Rows { get; }
	}
}
