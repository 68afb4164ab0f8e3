/*
 * Turns terminal protocol error text and transaction flags into operator messages. GetMessage
 * checks fixed substrings in order, the first match wins, and the default is Strings.List[913].
 * RejectTransaction treats flags "04", "06" and "08" as rejected. RejectTransactionInfo names "06"
 * and "08" and gives a generic text otherwise.
 */
namespace Albeno.Pos.UI.Forms
{
    using System;

    internal class EftPaymentProtocolExceptionMessageParser
    {
        internal static string GetMessage(string input)
        {
            if (!string.IsNullOrEmpty(input))
            {
                // Contains is case-sensitive here, so "Timeout" does not match. Text containing
                // both "timeout" and "1001" gets the timeout message.
                if (input.Contains("timeout"))
                    return Albeno.Pos.Strings.List[912];

                if (input.Contains("rejected"))
                    return Albeno.Pos.Strings.List[913] + Environment.NewLine + Albeno.Pos.Strings.List[914];

                if (input.Contains("1001"))
                    return "MORATE RUČNO POTVRDITI POSLEDNJU TRANSAKCIJU (usled greške u komunikaciji)";

                if (input.Contains("1057"))
                    return "RASPON DEFINISANIH RATA NIJE KOREKTAN.";
            }

            return Albeno.Pos.Strings.List[913];
        }

        internal static bool RejectTransaction(string TransactionFlag)
        {
            // Flag comparison is exact, so " 04" or "4" is not treated as rejected.
            if (TransactionFlag == "04" || TransactionFlag == "06" || TransactionFlag == "08")
            {
                return true;
            }

            return false;
        }

        internal static string RejectTransactionInfo(string TransactionFlag)
        {
            if (TransactionFlag == "06")
            {
                return "KOMUNIKACIONA GREŠKA";
            }
            if (TransactionFlag == "08")
            {
                return "KARTICA NEVAŽEĆA";
            }

            // "04", and any other flag, gets the generic rejection text.
            return "TRANSAKCIJA ODBIJENA";
        }
    }
}
