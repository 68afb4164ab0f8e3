/*
 * Holds the highest COM port number that ReaderQR.Start accepts, 20.
 */
namespace Albeno.Pos.Devices
{
    internal class SerialPortCommunicatorUtil
    {
        internal static int ComPortMaxValue = 20;
    }
}
