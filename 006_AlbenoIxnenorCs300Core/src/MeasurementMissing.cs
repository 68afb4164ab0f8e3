namespace Albeno.Ixnenor.Cs300.Core
{
	/// <summary>
	/// Thrown when the scale has not moved since the last weighing.
	/// </summary>
	public class MeasurementMissing : ScaleException
	{
		public MeasurementMissing()
		{
		}
	}
}
