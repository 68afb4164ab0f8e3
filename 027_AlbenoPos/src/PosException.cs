/*
 * Application exception type for the POS, with an extra ErrorPtr integer that callers may set
 * (default 0). InvalidStaticItemDataType derives from it and passes every constructor through
 * unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace Albeno.Pos
{
	public class PosException : ApplicationException
	{
		public PosException() : base()
		{}

		public PosException(string message) : base(message)
		{}

		public PosException(string message, Exception innerException) : base(message, innerException)
		{}

		/// <summary>
		/// Serialization constructor. It passes info and context to the base, which restores the
		/// standard exception data.
		/// </summary>
		protected PosException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}

		protected int errorPtr;
		public int ErrorPtr
		{
			get { return errorPtr; }
			set { errorPtr = value; }
		}
	}

    class InvalidStaticItemDataType: PosException
    {
        public InvalidStaticItemDataType() : base()
		{}

		public InvalidStaticItemDataType(string message) : base(message)
		{}

		public InvalidStaticItemDataType(string message, Exception innerException)
			: base(message, innerException)
		{}

		protected InvalidStaticItemDataType(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{}
    }
}
