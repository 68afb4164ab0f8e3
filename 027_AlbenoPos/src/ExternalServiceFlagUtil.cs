/*
 * Maps input strings to replacement values by prefix. SetConfig loads prefix and replacement pairs
 * from the CardNumberPrefix and PaymentMethodCodeReplace columns of a DataTable. GetOutParameter
 * returns the replacement of the first loaded prefix that the input starts with, or else the
 * caller's default.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Albeno.Pos
{
    class ExternalServiceFlagUtil
    {
        IList<ExternalServiceFlag> list = new List<ExternalServiceFlag>();

        /// <summary>
        /// Rows are appended to the current list, so repeated calls accumulate entries. If any row
        /// throws, or the table is null, the whole list is replaced by an empty one, and earlier
        /// entries are lost too.
        /// </summary>
        public void SetConfig(DataTable DT)
        {
            try
            {
                foreach (DataRow dr in DT.Rows)
                {
                    list.Add(new ExternalServiceFlag() { Perfix = dr["CardNumberPrefix"].ToString(), OutParameter = dr["PaymentMethodCodeReplace"].ToString() });
                }
            }
            catch
            {
                this.list = new List<ExternalServiceFlag>();
            }
        }

        public string GetOutParameter(string input, string defaultValue)
        {
            string outParameter = defaultValue;
            try
            {
                // List order decides overlaps: with prefixes "12" then "123", input "12345" gets
                // the "12" value. A DBNull prefix becomes an empty string and matches every input.
                // When nothing matches, First throws and the catch returns the default.
                outParameter = list.First(x => input.StartsWith(x.Perfix)).OutParameter;

                if (string.IsNullOrEmpty(outParameter))
                    outParameter = defaultValue;
            }
            catch
            {
                outParameter = defaultValue;
            }
            return outParameter;
        } 
    }

    class ExternalServiceFlag
    {
        public string Perfix { get; set; }
        public string OutParameter { get; set; }
    }
}
