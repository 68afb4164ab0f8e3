/*
 * Free text request structure holding only the text element, with no fixed bytes.
 */
using Albeno.Commons.Messaging;

namespace Albeno.Displays.Ocd.Client.Messages
{
	internal class FreeTextMessageStructure : MessageStructure
	{
		public FreeTextMessageStructure() : base(null)
		{
			Elements.Add(new FreeTextMessageElement());
		}
	}
}
