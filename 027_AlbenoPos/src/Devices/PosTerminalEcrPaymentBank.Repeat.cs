/*
 * Reports the bank named in an authorization response as a lower-case key, so "ABC" becomes "abc".
 * A null response or an empty Bank gives an empty string.
 */
using System;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    internal class PosTerminalEcrPaymentBank : IPosTerminalEcrPaymentFlag
    {
        public string EcrMode(AuthorizationReponse response)
        {
            if (response == null)
                return string.Empty;
            if (string.IsNullOrEmpty(response.Bank))
                return string.Empty;
            return response.Bank.ToLower();
        }
    }
}
