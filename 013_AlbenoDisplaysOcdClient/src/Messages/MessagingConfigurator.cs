/*
 * Registers three request structures and two element serializers into the factory instances named
 * by MessagingInstanceName; the serializer and the logger use that same name. Each structure name
 * must equal what MessageFactory produces, the type name plus "Request", or a created message
 * finds no structure. Serializers are keyed by element type, so each new element class needs its
 * own registration. Configure must run before any message is serialized.
 */
using Albeno.Commons.Messaging;

namespace Albeno.Displays.Ocd.Client.Messages
{
	internal class MessagingConfigurator
	{
		public const string MessagingInstanceName = "Albeno.Displays.Ocd.Client";

		public void Configure()
		{
			Logger.Log.Info("Configuring messaging.");
			ConfigureStructures();
			ConfigureSerializers();
		}

		private void ConfigureSerializers()
		{
			MessageElementSerializerFactory.GetInstance(MessagingInstanceName).Register(typeof (PositionMessageElement),
			                                                                            new PositionMessageElementSerializer());
			MessageElementSerializerFactory.GetInstance(MessagingInstanceName).Register(typeof (FreeTextMessageElement),
			                                                                            new FreeTextMessageElementSerializer());
		}

		private void ConfigureStructures()
		{
			MessageStructureFactory.GetInstance(MessagingInstanceName).RegisterRequestStructure("ClearDisplayRequest",
			                                                               new ClearDisplayRequestMessageStructure());
			MessageStructureFactory.GetInstance(MessagingInstanceName).RegisterRequestStructure("MoveCursorRequest",
			                                                               new MoveCursorMessageStructure());
			MessageStructureFactory.GetInstance(MessagingInstanceName).RegisterRequestStructure("FreeTextRequest",
			                                                               new FreeTextMessageStructure());
		}
	}
}
