namespace Albeno.Ixnenor.Cs300.Core
{
	using System;

	/// <summary>
	/// Thrown when the scale does not answer within the communication timeout.
	/// </summary>
	public class TimeoutException : ScaleException
	{
		public TimeoutException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
