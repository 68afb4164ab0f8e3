/*
 * Holds prefix strings, a mark plus two spaces, for result list entries.
 */
namespace Albeno.Pos.UI
{
	internal class DisplaySymbols
	{
		internal static string CheckedResultListFlag = "✅" + "  ";
		internal static string NotCheckedResultListFlag = "✕" + "  ";
	}
}
