/*
 * Describes a one-byte, fixed-size position field whose value comes from the named message member.
 * MoveCursorMessageStructure uses it for "PositionX" and "PositionY", the names Display passes to
 * SetParameter.
 */
using Albeno.Commons.Messaging;

namespace Albeno.Displays.Ocd.Client.Messages
{
	internal class PositionMessageElement : IMessageStructureElement
	{
		private readonly string dataMemberName;

		public PositionMessageElement(string dataMemberName)
		{
			this.dataMemberName = dataMemberName;
		}

		#region IMessageStructureElement Members

		public MessageElementType Type
		{
			get { return MessageElementType.FixedSize; }
		}

		public int FixedLength
		{
			get { return 1; }
		}

		public bool HasData
		{
			get { return true; }
		}

		public string DataMemberName
		{
			get { return dataMemberName; }
		}

		#endregion
	}
}
