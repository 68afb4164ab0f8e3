namespace Albeno.Ixnenor.Cs300.Core
{
	using System;
	using System.Runtime.Serialization;
	using System.Security.Permissions;

	/// <summary>
	/// This exception is thrown when the client goes zero on the terminal when the measurement is taking place
	/// </summary>
	[SerializableAttribute()]
	public class ZeroMeasurement : ScaleException
	{
		public ZeroMeasurement()
		{
		}

		public ZeroMeasurement(string message)
			: base(message)
		{
		}

		public ZeroMeasurement(string message, Exception innerException)
			: base(message, innerException)
		{
		}
		/// <summary>
		/// Deserialization looks up this (info, context) constructor by signature, so removing it
		/// breaks rebuilding a ZeroMeasurement from serialized data.
		/// </summary>
		protected ZeroMeasurement(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
