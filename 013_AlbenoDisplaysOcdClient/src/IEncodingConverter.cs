/*
 * Turns input text into text the display can show; AsciiConverter implements it.
 */
namespace Albeno.Displays.Ocd.Client
{
	internal interface IEncodingConverter
	{
		string Convert(string input);
	}
}
