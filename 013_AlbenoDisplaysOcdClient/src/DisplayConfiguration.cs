/*
 * Plain settable holder for the display type, serial port name and baud rate that DisplayFactory
 * reads; nothing is checked here. ToString lists all three values and appears in the factory's
 * creation log.
 */
namespace Albeno.Displays.Ocd.Client
{
	public class DisplayConfiguration : IDisplayConfiguration
	{
		private DisplayType displayType;
		private string portName;
		private int baudRate;

		#region IDisplayConfiguration Members

		public DisplayType DisplayType
		{
			get { return displayType; }
			set { displayType = value; }
		}

		public string PortName
		{
			get { return portName; }
			set { portName = value; }
		}

		public int BaudRate
		{
			get { return baudRate; }
			set { baudRate = value; }
		}

		public override string ToString()
		{
			return string.Format("DisplayConfiguration [DisplayType = {0}, PortName = {1}, BaudRate = {2}]", displayType, portName, baudRate);
		}

		#endregion
	}
}
