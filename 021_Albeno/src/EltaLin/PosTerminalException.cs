/*
 * Base exception for terminal errors, with the standard constructor set, including the protected
 * one used when deserializing.
 */
using System; using System.Runtime.Serialization; 

namespace Albeno.EltaLin { 
  public class PosTerminalException : ApplicationException { 
	public PosTerminalException() : base() {} 
	public PosTerminalException(string message) : base(message) {} 
	public PosTerminalException(string message, Exception innerException) : base(message, innerException) {} 
	protected PosTerminalException(SerializationInfo info, StreamingContext context) : base(info, context) {} 
  } 
}
