/*
 * Encodes the text member with Encoding.ASCII after checking the element type and that the data is
 * a non-null string; otherwise it throws SerializationException. Encoding.ASCII turns any
 * character outside ASCII into '?', so text is converted before it reaches here.
 */
using Albeno.Commons.Messaging;

namespace Albeno.Displays.Ocd.Client.Messages
{
	internal class FreeTextMessageElementSerializer : IMessageElementSerializer
	{
		#region IMessageElementSerializer Members

		public byte[] Serialize(IMessageStructureElement element, object data)
		{
			if (!(element is FreeTextMessageElement))
			{
				throw new SerializationException("Unsupported message structure element type. Serializer can serialize PositionMessageElement only.");
			}

			string text = data as string;

			if (text == null)
			{
				throw new SerializationException("Data cannot be null and must be string type.");
			}

			return System.Text.Encoding.ASCII.GetBytes(text);
		}

		#endregion
	}
}
