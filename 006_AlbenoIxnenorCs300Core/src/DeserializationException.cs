namespace Albeno.Ixnenor.Cs300.Core
{
	/// <summary>
	/// Thrown when a frame received from the scale cannot be read.
	/// </summary>
	public class DeserializationException : ScaleException
	{
		public DeserializationException(string message)
			: base(message)
		{
		}
	}
}
