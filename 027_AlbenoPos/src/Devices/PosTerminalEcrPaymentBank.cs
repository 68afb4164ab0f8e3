/*
 * Derives the ECR payment key from the response's Bank in lower case. A missing response, or a
 * null or empty Bank, yields string.Empty instead.
 */
using System;

namespace Albeno.Pos.Devices
{
    internal class PosTerminalEcrPaymentBank : IPosTerminalEcrPaymentFlag
    {
        public string EcrMode(AuthorizationReponse response)
        {
            if (response == null)
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(response.Bank))
            {
                return string.Empty;
            }

            return response.Bank.ToLower();
        }
    }
}
