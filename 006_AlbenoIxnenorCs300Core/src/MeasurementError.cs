namespace Albeno.Ixnenor.Cs300.Core
{
	/// <summary>
	/// Thrown when the weight is under or over the scale's range.
	/// </summary>
	public class MeasurementError : ScaleException
	{
		public MeasurementError()
		{
		}
	}
}
