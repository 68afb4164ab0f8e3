/*
 * One shared log4net logger, named after the messaging instance name and used across the client.
 */
using log4net;
using Albeno.Displays.Ocd.Client.Messages;

namespace Albeno.Displays.Ocd.Client
{
	internal class Logger
	{
		public static readonly ILog Log = LogManager.GetLogger(MessagingConfigurator.MessagingInstanceName);
	}
}
