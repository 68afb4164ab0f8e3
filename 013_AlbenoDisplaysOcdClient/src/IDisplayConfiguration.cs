namespace Albeno.Displays.Ocd.Client
{
	/// <summary>
	/// Selects the display size; Vfd is the default value, and any type but Ocd gets the Vfd size.
	/// </summary>
	public enum DisplayType { Vfd, Ocd, Serial }

	public interface IDisplayConfiguration
	{
		DisplayType DisplayType { get; set; }
		string PortName { get; set; }
		int BaudRate { get; set; }
	}
}
