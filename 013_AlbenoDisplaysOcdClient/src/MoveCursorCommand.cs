/*
 * Moves the display cursor. SetParameter keeps named values across calls, and each Execute creates
 * a new MoveCursorRequest, copies every stored value into it, then serializes and sends it.
 * Display sets PositionX to 1 and PositionY to the line number before each run, so old values are
 * always replaced.
 */
using System.Collections.Generic;
using Albeno.Commons.Communication;
using Albeno.Commons.Messaging;
using Albeno.Displays.Ocd.Client.Messages;

namespace Albeno.Displays.Ocd.Client
{
	internal class MoveCursorCommand : ICommand
	{
		private readonly IMessageFactory messageFactory;
		private readonly ISerializer serializer;
		private readonly ICommunicator communicator;
		private readonly IDictionary<string, object> parameters;

		public MoveCursorCommand(IMessageFactory messageFactory, ISerializer serializer, ICommunicator communicator)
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
			var message = messageFactory.Create(MessageType.MoveCursor);

			foreach (var parameter in parameters)
			{
				message[parameter.Key] = parameter.Value;
			}

			var built = serializer.Serialize(message);
			communicator.SendOnly(built);
		}

		#endregion
	}
}
