/*
 * Turns the display configuration into serial port settings. Only the port name and baud rate come
 * from the configuration; 8 data bits, no parity, one stop bit and a timeout of 2000 are fixed.
 * Each call builds a new settings object.
 */
using System.IO.Ports;
using Albeno.Commons.Communication;

namespace Albeno.Displays.Ocd.Client
{
	internal class DisplayConfigurationAdapter
	{
		private readonly IDisplayConfiguration configuration;

		public DisplayConfigurationAdapter(IDisplayConfiguration configuration)
		{
			this.configuration = configuration;
		}

		public DisplayType DisplayType
		{
			get { return configuration.DisplayType; }
		}

		public ISerialPortConfiguration GetSerialPortConfiguration()
		{
			ISerialPortConfiguration portConfiguration = new SerialPortConfiguration();
			portConfiguration.Name = configuration.PortName;
			portConfiguration.BaudRate = configuration.BaudRate;
			portConfiguration.DataBits = 8;
			portConfiguration.Parity = Parity.None;
			portConfiguration.StopBits = StopBits.One;
			portConfiguration.Timeout = 2000;

			return portConfiguration;
		}
	}
}
