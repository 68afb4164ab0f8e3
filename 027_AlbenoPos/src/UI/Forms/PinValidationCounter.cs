/*
 * Returns the PIN counter kept in setup, defaulting to 0; InputPin warns once it reaches two.
 */
using ESIR_API;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.UI.Forms
{
    internal class PinValidationCounter : IPinValidationCounter
    {
        const string key = "e.PIN.Count";
        public int GetCount()
        {
            return Setup.Get(key, 0);
        }
    }

    
}
