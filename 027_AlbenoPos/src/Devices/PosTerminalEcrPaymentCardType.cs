/*
 * Maps an authorization response to its card type in lower case, so "DEBIT" becomes "debit". A
 * null response gives string.Empty.
 */
using System;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    internal class PosTerminalEcrPaymentCardType : IPosTerminalEcrPaymentFlag
    {
        public string EcrMode(AuthorizationReponse response)
        {
            if (response == null)
            {
                return string.Empty;
            }

            return response.CardType.ToLower();
        }
    }
}
