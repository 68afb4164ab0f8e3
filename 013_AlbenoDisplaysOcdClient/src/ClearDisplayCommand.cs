/*
 * Sends the display-clear request: Execute asks the message factory for a ClearDisplayRequest,
 * serializes it into its fixed byte and writes the bytes through the shared communicator. The
 * command takes no parameters, so SetParameter always throws NotImplementedException.
 */
using System;
using Albeno.Commons.Communication;
using Albeno.Commons.Messaging;
using Albeno.Displays.Ocd.Client.Messages;

namespace Albeno.Displays.Ocd.Client
{
	internal class ClearDisplayCommand : ICommand
	{
		private readonly IMessageFactory messageFactory;
		private readonly ISerializer serializer;
		private readonly ICommunicator communicator;

		public ClearDisplayCommand(IMessageFactory messageFactory, ISerializer serializer, ICommunicator communicator)
		{
			this.messageFactory = messageFactory;
			this.serializer = serializer;
			this.communicator = communicator;
		}

		#region ICommand Members

		public void SetParameter(string name, object value)
		{
			throw new NotImplementedException("ClearDisplayCommand doesn't have any parameter.");
		}

		public void Execute()
		{
			IMessage message = messageFactory.Create(MessageType.ClearDisplay);
			byte[] built = serializer.Serialize(message);
			communicator.SendOnly(built);
		}

		#endregion
	}
}
