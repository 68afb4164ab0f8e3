/*
 * Builds a ready display from a configuration. It registers message structures and serializers,
 * opens a serial communicator, and builds one serializer and three commands that share that
 * serializer and the communicator. It then picks the display size. Bytes that arrive from the
 * display are read and logged as warnings, not processed. The communicator field holds the
 * communicator made by the latest Create call, and IgnoreReceived reads from that field.
 */
using Albeno.Commons.Communication;
using Albeno.Commons.Messaging;
using Albeno.Displays.Ocd.Client.Messages;
using MessageFactory=Albeno.Displays.Ocd.Client.Messages.MessageFactory;

namespace Albeno.Displays.Ocd.Client
{
	public class DisplayFactory
	{
		private ICommunicator communicator;
		private readonly ICommunicatorFactory factory;

		public DisplayFactory()
		{
			factory = new CommunicatorFactory();
		}

		public IDisplay Create(IDisplayConfiguration configuration)
		{
			if (Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Creating IDisplay instance using configuration {0}.", configuration);
			}

			// Configure messaging.
			MessagingConfigurator messagingConfigurator = new MessagingConfigurator();
			// Must run before the serializer is used, because it fills the named structure and
			// element-serializer instances the serializer is built from.
			messagingConfigurator.Configure();

			// Create simplified serial port configuration.
			DisplayConfigurationAdapter configurationAdapter = new DisplayConfigurationAdapter(configuration);

			// Create BinaryMessageBuilder. No delimiter.
			Logger.Log.Debug("Initializing BinaryMessageBuilder.");
			BinaryMessageBuilder builder = new BinaryMessageBuilder();
			builder.AddDelimiter(new byte[0]);

			// Create communicator.
			Logger.Log.Debug("Initializing SerialPortCommunicator.");
			communicator = factory.Create(configurationAdapter.GetSerialPortConfiguration(), builder);
			communicator.Received += IgnoreReceived;
			// Connected here, so every command can send as soon as the display is returned.
			communicator.Connect();

			Logger.Log.Debug("Initializing MessageFactory.");
			MessageFactory messageFactory
				= new MessageFactory();

			// Create shared serializer.
			Serializer serializer = new Serializer(MessageStructureFactory.GetInstance(MessagingConfigurator.MessagingInstanceName),
			                                       MessageElementSerializerFactory.GetInstance(MessagingConfigurator.MessagingInstanceName));

			// Create commands.
			Logger.Log.Debug("Initializing commands.");
			ICommand clearDisplayCommand = new ClearDisplayCommand(messageFactory, serializer, communicator);
			ICommand moveCursorCommand = new MoveCursorCommand(messageFactory, serializer, communicator);
			ICommand freeTextCommand = new FreeTextCommand(messageFactory, serializer, communicator);

			// Create corresponding IDisplayInfo instance.
			Logger.Log.Debug("Initializing corresponding IDisplayInfo instance.");
			// Both sizes are 20 columns by 2 rows, so this choice does not change validation or
			// padding.
			IDisplayInfo displayInfo = new VfdDisplayInfo();

			if (configurationAdapter.DisplayType == DisplayType.Ocd)
			{
				displayInfo = new OcdDisplayInfo();
			}

			Logger.Log.Debug("Creating Display.");
			return new Display(displayInfo, new Validator(displayInfo), clearDisplayCommand, moveCursorCommand, freeTextCommand, new AsciiConverter());
		}

		private void IgnoreReceived(object sender, BytesEventArguments e)
		{
			// The arrived bytes are read out with Receive; the handler only logs them as hex.
			byte[] bytes = communicator.Receive();

			if (Logger.Log.IsWarnEnabled)
			{
				Logger.Log.WarnFormat("Ignoring bytes {0}.", Albeno.Commons.Binary.ByteArrayHexFormatter.Format(bytes));
			}
		}
	}
}
