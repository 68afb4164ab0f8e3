/*
 * Returns the response's CardType in lower case as the ECR payment key, or an empty string when
 * there is no response.
 */
using System;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    internal class PosTerminalEcrPaymentCardType : IPosTerminalEcrPaymentFlag
    {
        public string EcrMode(AuthorizationReponse response)
        {
            if (response == null)
                return string.Empty;
            return response.CardType.ToLower();
        }
    }
}
