/*
 * Checks a line number and a text against the display size before writing.
 */
namespace Albeno.Displays.Ocd.Client
{
	internal interface IValidator
	{
		bool ValidateLine(int line);
		bool ValidateText(string text);
	}
}
