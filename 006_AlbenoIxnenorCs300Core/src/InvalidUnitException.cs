namespace Albeno.Ixnenor.Cs300.Core
{
	/// <summary>
	/// Thrown before anything is sent when a unit fails validation.
	/// </summary>
	public class InvalidUnitException : ScaleException
	{
		public InvalidUnitException(string message)
			: base(message)
		{
		}
	}
}
