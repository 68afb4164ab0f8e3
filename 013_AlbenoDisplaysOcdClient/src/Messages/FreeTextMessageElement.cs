/*
 * Describes the variable-length text part of a free text request. It takes its data from the
 * message member "Text", which Display sets.
 */
using Albeno.Commons.Messaging;

namespace Albeno.Displays.Ocd.Client.Messages
{
	internal class FreeTextMessageElement : IMessageStructureElement
	{
		public MessageElementType Type
		{
			get { return MessageElementType.DynamicSize; }
		}

		public int FixedLength
		{
			get { return 0; }
		}

		public bool HasData
		{
			get { return true; }
		}

		public string DataMemberName
		{
			get { return "Text"; }
		}
	}
}
