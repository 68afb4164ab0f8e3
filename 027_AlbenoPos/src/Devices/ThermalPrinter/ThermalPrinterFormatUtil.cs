namespace Albeno.Pos.Devices.ThermalPrinter
{
  /// <summary>
  /// Raw ESC ! print-mode command strings are placed inline in receipt text.
  /// </summary>
  internal class ThermalPrinterFormatUtil
  {

    /// <summary>
    /// make font highter 2 time 
    /// </summary>
    internal static string HighFont = "\x1B\x21\x10";

    /// <summary>
    /// make name bold
    /// </summary>
    internal static string BoldFont = "\x1B\x21\x08";

    /// <summary>
    /// back to standard font mode ...
    /// </summary>
    internal static string ResetFontDefault = "\x1B\x21\x00";

    public ThermalPrinterFormatUtil()
    {
    }
  }
}
