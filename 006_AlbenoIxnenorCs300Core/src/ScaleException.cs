namespace Albeno.Ixnenor.Cs300.Core
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Base of the exceptions thrown to the client; one catch of it handles every scale error.
	/// </summary>
	[SerializableAttribute()]
	public class ScaleException : Exception
	{
		public ScaleException()
		{
		}

		public ScaleException(string message)
			: base(message)
		{
		}

		public ScaleException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected ScaleException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
