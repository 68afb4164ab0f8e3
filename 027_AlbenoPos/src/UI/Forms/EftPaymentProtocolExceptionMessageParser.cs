/*
 * Maps terminal error texts and transaction flags to messages for the operator.
 */
namespace Albeno.Pos.UI.Forms
{
    using System;

    internal class EftPaymentProtocolExceptionMessageParser
    {
        /// <summary>
        /// Checks are case-sensitive and run in order, so an input that contains both "timeout" and
        /// "rejected" gives the timeout message. Null, empty or unmatched input gives
        /// Strings.List[913].
        /// </summary>
        internal static string GetMessage(string input)
        {
            if (!string.IsNullOrEmpty(input))
            {
                if (input.Contains("timeout"))
                    return Strings.List[912];

                if (input.Contains("rejected"))
                    return Strings.List[913] + Environment.NewLine + Strings.List[914];

                if (input.Contains("1001"))
                    return "MORATE RUČNO POTVRDITI POSLEDNJU TRANSAKCIJU (usled greške u komunikaciji)";

                if (input.Contains("1057"))
                    return "RASPON DEFINISANIH RATA NIJE KOREKTAN.";
            }
            return Strings.List[913];
        }

        /// <summary>
        /// Uses exact string comparison, so "4" or " 04" does not count as rejected.
        /// </summary>
        internal static bool RejectTransaction(string TransactionFlag)
        {
            if (TransactionFlag == "04" || TransactionFlag == "06" || TransactionFlag == "08")
                return true;

            return false;
        }

        /// <summary>
        /// Flag "04" has no specific text, so like any other value it gets the generic message.
        /// </summary>
        internal static string RejectTransactionInfo(string TransactionFlag)
        {
            if (TransactionFlag == "06")
                return "KOMUNIKACIONA GREŠKA";

            if (TransactionFlag == "08")
                return "KARTICA NEVAŽEĆA";

            return "TRANSAKCIJA ODBIJENA";
        }
    }
}
