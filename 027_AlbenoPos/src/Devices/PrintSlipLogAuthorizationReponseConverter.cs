/*
 * Turns values into objects for database parameters: a null or empty string becomes DBNull.Value,
 * a non-empty string passes through, and a decimal is boxed as it stands.
 */
using System;

namespace Albeno.Pos.Devices
{
    class PrintSlipLogAuthorizationReponseConverter
    {
        internal static object InputStringAsObject(string buffer)
        {
            try
            {
                if (!string.IsNullOrEmpty(buffer))
                {
                    return buffer;
                }
                else
                {
                    return DBNull.Value;
                }
            }
            catch
            {
                return DBNull.Value;
            }
        }

        internal static object InputDecimalAsObject(decimal buffer)
        {
            try
            {
                return buffer;
            }
            catch
            {
                return DBNull.Value;
            }
        }
    }
}
