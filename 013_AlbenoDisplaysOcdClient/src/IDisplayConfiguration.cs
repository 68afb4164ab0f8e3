namespace Albeno.Displays.Ocd.Client
{
	/// <summary>
	/// Selects the display size; Vfd is the default value.
	/// </summary>
	public enum DisplayType { Vfd, Ocd }

	public interface IDisplayConfiguration
	{
		DisplayType DisplayType { get; set; }
		string PortName { get; set; }
		int BaudRate { get; set; }
	}
}
