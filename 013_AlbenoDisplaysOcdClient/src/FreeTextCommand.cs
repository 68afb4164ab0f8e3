/*
 * Writes text to the display. SetParameter stores values by name, and Execute copies every stored
 * value into a new FreeTextRequest message, serializes it and sends the bytes. Stored values
 * persist between runs, so setting a name again replaces its earlier value while other names keep
 * theirs. Display sets only "Text".
 */
using System.Collections.Generic;
using Albeno.Commons.Communication;
using Albeno.Commons.Messaging;
using Albeno.Displays.Ocd.Client.Messages;

namespace Albeno.Displays.Ocd.Client
{
	internal class FreeTextCommand : ICommand
	{
		private readonly IMessageFactory messageFactory;
		private readonly ISerializer serializer;
		private readonly ICommunicator communicator;
		private readonly IDictionary<string, object> parameters;

		public FreeTextCommand(IMessageFactory messageFactory, ISerializer serializer, ICommunicator communicator)
		{
			this.messageFactory = messageFactory;
			this.serializer = serializer;
			this.communicator = communicator;
			parameters = new Dictionary<string, object>();
		}

		#region ICommand Members

		public void SetParameter(string name, object value)
		{
			parameters[name] = value;
		}

		public void Execute()
		{
			IMessage message = messageFactory.Create(MessageType.FreeText);

			foreach (var parameter in parameters)
			{
				message[parameter.Key] = parameter.Value;
			}

			byte[] built = serializer.Serialize(message);
			communicator.SendOnly(built);
		}

		#endregion
	}
}
