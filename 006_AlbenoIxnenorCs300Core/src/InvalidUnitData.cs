namespace Albeno.Ixnenor.Cs300.Core
{
	/// <summary>
	/// Thrown when the scale refuses the unit price, tare value or text it was sent.
	/// </summary>
	public class InvalidUnitData : ScaleException
	{
		public InvalidUnitData()
		{
		}
	}
}
