/*
 * Maps a BankSoft authorization response onto the POS AuthorizationReponse. Missing text fields
 * become empty strings, so the mapped text fields are never null. A null response gets an
 * all-empty result.
 */
namespace Albeno.Pos.Devices
{
    using PriteRio;
    using System;

    internal class BankSoftAuthorizationResponseConverter
    {
        public static AuthorizationReponse Convert(IAuthorizationResponse response)
        {
            if (response == null)
            {
                // A null response still produces an object tagged BankSoft. It differs from a real
                // result by having an empty TransactionFlag instead of 00.
                return DefaultAuthorizationReponse();
            }
            // Card type and terminal ID are trimmed as well as null-guarded, so a label of " DEBIT
            // " becomes "DEBIT". Any non-null response is marked with TransactionFlag 00.
            return new AuthorizationReponse { AuthorizationCode = response.AuthCode ?? string.Empty, TransactionNumber = response.TransactionCode ?? string.Empty, CardType = (response.ApplicationLabel == null) ? string.Empty : response.ApplicationLabel.Trim(), CardNumber = response.Pan ?? string.Empty, TransactionIdentifier = response.TC ?? string.Empty, TID = (response.TermId == null) ? string.Empty : response.TermId.Trim(), ECRProtocolType = ECRProtocolType.BankSoft, TransactionFlag = "00", CardReaderInfo = string.Empty, PinEntryStatus = false, Bank = string.Empty };
        }

        private static AuthorizationReponse DefaultAuthorizationReponse()
        {
            return new AuthorizationReponse { AuthorizationCode = string.Empty, TransactionNumber = string.Empty, CardType = string.Empty, CardNumber = string.Empty, TransactionIdentifier = string.Empty, TID = string.Empty, ECRProtocolType = ECRProtocolType.BankSoft, TransactionFlag = string.Empty, CardReaderInfo = string.Empty, PinEntryStatus = false, Bank = string.Empty };
        }
    }
}
