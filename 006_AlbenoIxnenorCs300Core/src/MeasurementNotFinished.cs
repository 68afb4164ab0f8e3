namespace Albeno.Ixnenor.Cs300.Core
{
	using System;
	using System.Runtime.Serialization;
	using System.Security.Permissions;

	/// <summary>
	/// This class gets thrown to the client when the measurement is not finished yet.
	/// </summary>
	[SerializableAttribute()]
	public class MeasurementNotFinished : ScaleException
	{
		public MeasurementNotFinished()
		{
		}

		public MeasurementNotFinished(string message)
			: base(message)
		{
		}

		public MeasurementNotFinished(string message, Exception innerException)
			: base(message, innerException)
		{
		}
		/// <summary>
		/// The formatter calls this constructor when it rebuilds a serialized instance. Without it,
		/// deserializing a MeasurementNotFinished throws a SerializationException.
		/// </summary>
		protected MeasurementNotFinished(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
