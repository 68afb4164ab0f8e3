/*
 * Names the printer models exempt from item deletion; only "fp550+" matches, ignoring case.
 */
namespace Albeno.Pos.UI.Forms
{
    class FiscalItemDeleteExceptions
    {
        internal static bool IsException(string printerName)
        {
            if (printerName.ToLower() == "fp550+".ToLower())
            {
                return true;
            }
            
            return false;
        }
    }
}
