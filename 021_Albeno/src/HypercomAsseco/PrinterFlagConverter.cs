/*
 * Reduces a print flag to "1" or "0". Only a value whose text is exactly "1" gives "1". Null
 * throws inside and is caught, so it gives "0", as does any other value.
 */
namespace Albeno.HypercomAsseco
{
    internal class PrinterFlagConverter : IPrinterFlagConverter
    {
        private const string FlagOne = "1";
        private const string FlagZero = "0";

        public string Convert(object parameter)
        {
            try 
            {
                if (parameter.ToString() == FlagOne)
                {
                    return FlagOne;
                }

                return FlagZero;
            }
            catch 
            {
                return FlagZero;
            }
        }
    }
}
