/*
 * Writes a position as a single byte. The data must be a boxed int exactly, because unboxing any
 * other type throws InvalidCastException, which is rethrown as SerializationException. In the
 * default unchecked context, values above 255 wrap, so 256 becomes 0.
 */
using Albeno.Commons.Messaging;

namespace Albeno.Displays.Ocd.Client.Messages
{
	internal class PositionMessageElementSerializer : IMessageElementSerializer
	{
		#region IMessageElementSerializer Members

		public byte[] Serialize(IMessageStructureElement element, object data)
		{
			if (!(element is PositionMessageElement))
			{
				throw new SerializationException("Unsupported message structure element type. Serializer can serialize PositionMessageElement only.");
			}

			if (data == null)
			{
				throw new SerializationException("Data cannot be null.");
			}

			try
			{
				return new byte[] {(byte) (int) data};
			}
			catch (System.InvalidCastException e)
			{
				throw new SerializationException("Invalid data type.", e);
			}
		}

		#endregion
	}
}
