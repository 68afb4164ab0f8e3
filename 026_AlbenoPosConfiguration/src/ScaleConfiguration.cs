/*
 * Mutable holder for the scale model, port and baud rate; PosConfigurationFactory.CreateScale sets
 * the defaults and ScaleSubconfigurationReader overwrites them from the file.
 */
namespace Albeno.Pos.Configuration
{
	class ScaleConfiguration : IScaleConfiguration
	{
		private ScaleModelType model;

		public ScaleModelType Model
		{
			get { return this.model; }
			set { model = value; }
		}

		private int port;

		public int Port
		{
			get { return this.port; }
			set { port = value; }
		}

		private int baudRate;

		public int BaudRate
		{
			get { return this.baudRate; }
			set { this.baudRate = value; }
		}
	}
}
