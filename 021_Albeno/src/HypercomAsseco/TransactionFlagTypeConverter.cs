/*
 * Parses the flag text as an integer and casts it: "2" gives AcceptedWithAuthorisationCode, null
 * gives 0, and empty text throws.
 */
using System;

namespace Albeno.HypercomAsseco
{
    internal class TransactionFlagTypeConverter : ITransactionFlagTypeConverter
    {
        public TransactionFlagType Convert(string status)
        {
            return (TransactionFlagType)System.Convert.ToInt32(status);
        }
    }
}
