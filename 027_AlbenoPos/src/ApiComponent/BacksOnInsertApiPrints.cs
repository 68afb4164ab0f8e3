/*
 * Prints a list of lines as a non-fiscal slip on the given fiscal device. An empty list skips the
 * device and returns null. A device error is logged when error logging is on and returned
 * unchanged.
 */
using System.Collections.Specialized;
using log4net;

namespace Albeno.Pos.ApiComponent
{
    internal class BacksOnInsertApiPrints
    {
        internal static Errors SlipPrints(StringCollection strings, Albeno.Pos.Devices.IFiscal fiscal)
        {
            if (strings.Count > 0)
            {
                Errors errors = fiscal.PrintNonFiscalReceipt(null, strings);

                if (errors != null)
                {
                    if(Logger.Log.IsErrorEnabled)
                    {
                        Logger.Log.ErrorFormat("BacksOnInsertApiPrints.SlipPrints Error >> {0}", errors.Message);
                    }
                }
                
                return errors;
            }

            return null;
        }
    }
}
