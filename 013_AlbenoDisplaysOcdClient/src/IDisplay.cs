/*
 * Public entry point, returned by DisplayFactory, for clearing and writing display lines.
 */
namespace Albeno.Displays.Ocd.Client
{
	public interface IDisplay
	{
		void Clear();
		void ShowLine(int lineNumber, string text);
		void ClearLine(int lineNumber);
		IDisplayInfo Info { get; }
	}
}
