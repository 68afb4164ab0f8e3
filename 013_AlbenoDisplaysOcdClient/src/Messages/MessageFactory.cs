/*
 * Names each message after its type plus "Request", so FreeText gives "FreeTextRequest", matching
 * the structure names registered in MessagingConfigurator.
 */
using Albeno.Commons.Messaging;

namespace Albeno.Displays.Ocd.Client.Messages
{
	internal class MessageFactory : IMessageFactory
	{
		#region IMessageFactory Members

		public IMessage Create(MessageType type)
		{
			return new Message(string.Format("{0}Request", type));
		}

		#endregion
	}
}
