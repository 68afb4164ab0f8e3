namespace Albeno.EltaLin { 
  internal class PrinterFlagConverter : IPrinterFlagConverter { 
    private const string FlagZero = "0"; 
    private const string FlagOne = "1"; 
	
	/// <summary>
	/// Returns "1" only for a value whose text is "1"; anything else, including null through the
	/// caught exception, gives "0".
	/// </summary>
	public string Convert(object parameter) { 
		try { if (parameter.ToString() == FlagOne) return FlagOne; return FlagZero; } catch { return FlagZero; } 
    } 
  } 
}
