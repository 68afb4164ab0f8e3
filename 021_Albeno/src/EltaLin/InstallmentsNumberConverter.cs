namespace Albeno.EltaLin { 
  internal class InstallmentsNumberConverter : IInstallmentsNumberConverter { 
	/// <summary>
	/// Null means no installments and gives an empty string; a boxed int is padded to two digits,
	/// and any other type throws InvalidCastException.
	/// </summary>
	public string Convert(object number) { 
		if (number == null) return string.Empty; 
		return string.Format("{0:00}", (int)number); 
	} 
  } 
}
