/*
 * Creates an empty message for a given command type.
 */
using Albeno.Commons.Messaging;

namespace Albeno.Displays.Ocd.Client.Messages
{
	internal interface IMessageFactory
	{
		IMessage Create(MessageType type);
	}
}
