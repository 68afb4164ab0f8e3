namespace Albeno.Ixnenor.Cs300.Core
{
	/// <summary>
	/// Thrown when the scale reports a general, parity or record number error.
	/// </summary>
	public class DeviceGeneralError : ScaleException
	{
		public DeviceGeneralError()
		{
		}
	}
}
