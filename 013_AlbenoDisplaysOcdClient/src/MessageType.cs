/*
 * Each name followed by "Request" gives a structure name registered in MessagingConfigurator.
 */
namespace Albeno.Displays.Ocd.Client
{
	internal enum MessageType { ClearDisplay, MoveCursor, FreeText };
}
