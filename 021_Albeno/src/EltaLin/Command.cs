using System.Collections; using System.Collections.Generic; using System.Text; using System; using System.Threading; 

namespace Albeno.EltaLin { 
  /// <summary>
  /// Base for terminal commands. It holds the named parameters and the last result.
  /// </summary>
  internal class Command { 
	protected IDictionary parameters; 
	protected IAuthorisationResponse responseValue; 
	
	public Command() { 
		parameters = new Hashtable(); 
	} 
	
	/// <summary>
	/// Setting an existing name replaces its value. Reading an absent name from the Hashtable gives
	/// null.
	/// </summary>
	public void AddParameter(string name, object value) { 
		parameters[name] = value; 
	} 
	
	public object ResponseValue { get { return responseValue; } } 
  } 
}
