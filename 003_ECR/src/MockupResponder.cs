/*
 * Answers transaction calls from the text file dummy_response.cfg in the working directory instead
 * of a serial port. It fills the same output parameters that a terminal response would, and
 * returns the code found on the file's "return" line. Both methods read the file line by line and
 * feed each line to a key-prefix parser that is the same as the one used for the port config.
 */
using System;
using System.IO;

namespace ECR
{
    class MockupResponder
    {
        /// <summary>
        /// Only the V1_ keys found in the file change the output parameters; transactionType,
        /// transactionAmount, installments and invoiceNumber are left as passed. A missing file
        /// makes the StreamReader constructor throw.
        /// </summary>
        internal static int DoTransactionV1(ref string transactionType, ref int transactionAmount, ref int installments, ref string respCode, ref string pan,
            ref string invoiceNumber, ref string approvalCode, ref string date, ref string time, ref string issuerName, ref string terminalNo,
            ref string batchNumber, ref string transactionCount, ref string transactionTotal, ref string refundCount, ref string refundTotal, ref string activationCode)
        {
            string ret = "";
            string line;
            using (StreamReader sr = new StreamReader("dummy_response.cfg"))
            {
                while ((line = sr.ReadLine()) != null)
                {
                    // Lines beginning with ';' are comments.
                    if (!line.StartsWith(";"))
                    {
                        // Every key is tried against every line, so when a key appears twice the
                        // last occurrence wins.
                        processLine(line, "V1_respCode", ref respCode);
                        processLine(line, "V1_pan", ref pan);
                        processLine(line, "V1_approvalCode", ref approvalCode);
                        processLine(line, "V1_date", ref date);
                        processLine(line, "V1_time", ref time);
                        processLine(line, "V1_issuerName", ref issuerName);
                        processLine(line, "V1_terminalNo", ref terminalNo);
                        processLine(line, "V1_batchNumber", ref batchNumber);
                        processLine(line, "V1_transactionCount", ref transactionCount);
                        processLine(line, "V1_transactionTotal", ref transactionTotal);
                        processLine(line, "V1_refundCount", ref refundCount);
                        processLine(line, "V1_refundTotal", ref refundTotal);
                        processLine(line, "V1_activationCode", ref activationCode);
                        processLine(line, "return", ref ret);
                    }
                }
            }
            // With no "return" line, ret stays "" and Convert.ToInt32 throws FormatException.
            return Convert.ToInt32(ret);
        }

        /// <summary>
        /// Fills the TransParams fields named by V2_ keys, passing each field by ref into
        /// processLine; fields without a matching line keep their incoming values.
        /// </summary>
        internal static int DoTransactionV2(ref TransParams tp)
        {
            string ret = "";
            string line;
            using (StreamReader sr = new StreamReader("dummy_response.cfg"))
            {
                while ((line = sr.ReadLine()) != null)
                {
                    if (!line.StartsWith(";"))
                    {
                        processLine(line, "V2_TransactionNumber", ref tp.TransactionNumber);
                        // The amount goes through text so that processLine can overwrite it, and
                        // is parsed back on every line. A line "V2_TransactionAmount1 = 250" sets
                        // 250, and non-numeric text throws FormatException.
                        string amountText = tp.TransactionAmount1.ToString();
                        processLine(line, "V2_TransactionAmount1", ref amountText);
                        tp.TransactionAmount1 = Convert.ToInt32(amountText);
                        processLine(line, "V2_AuthorizationCode", ref tp.AuthorizationCode);
                        processLine(line, "V2_Installments_Number", ref tp.InstallmentsNumber);
                        processLine(line, "V2_TransactionFlag", ref tp.TransactionFlag);
                        processLine(line, "V2_BatchNumber", ref tp.BatchNumber);
                        processLine(line, "V2_TransactionDate", ref tp.TransactionDate);
                        processLine(line, "V2_TransactionTime", ref tp.TransactionTime);
                        processLine(line, "V2_CardDataSource", ref tp.CardDataSource);
                        processLine(line, "V2_CardNumber", ref tp.CardNumber);
                        processLine(line, "V2_TidNumber", ref tp.TidNumber);
                        processLine(line, "V2_MidNumber", ref tp.MidNumber);
                        processLine(line, "V2_CompanyName", ref tp.CompanyName);
                        processLine(line, "V2_EmvData", ref tp.EmvData);
                        processLine(line, "V2_SignatureLine", ref tp.SignatureLine);
                        processLine(line, "V2_AcquirerName", ref tp.AcquirerName);
                        processLine(line, "V2_DebitTransactionCount", ref tp.DebitTransactionCount);
                        processLine(line, "V2_DebitTransactionAmount", ref tp.DebitTransactionAmount);
                        processLine(line, "V2_RefundTransactionCount", ref tp.RefundTransactionCount);
                        processLine(line, "V2_RefundTransactionAmount", ref tp.RefundTransactionAmount);
                        processLine(line, "V2_MoreMessages", ref tp.MoreMessages);
                        processLine(line, "V2_FullResponseCode", ref tp.FullResponseCode);
                        processLine(line, "V2_TransactionStatus", ref tp.TransactionStatus);
                        processLine(line, "V2_SpdhTerminalTotals", ref tp.SpdhTerminalTotals);
                        processLine(line, "V2_SpdhHostTotals", ref tp.SpdhHostTotals);
                        processLine(line, "V2_PINBlock", ref tp.PINBlock);
                        processLine(line, "V2_CardholderName", ref tp.CardholderName);
                        processLine(line, "return", ref ret);
                    }
                }
            }
            return Convert.ToInt32(ret);
        }

        /// <summary>
        /// Same parsing as the config reader: for example "return = 0 ; ok" gives "0". Because
        /// every '=' becomes a space, "a=b" inside a value reads back as "a b".
        /// </summary>
        private static int processLine(string line, string propertyName, ref string value)
        {
            int count = propertyName.Length;
            if (line.StartsWith(propertyName))
            {
                line = line.Remove(0, count);
                line = line.Replace('=', ' ');
                int commentIndex = line.IndexOf(';');
                count = line.Length;
                if (commentIndex != -1) line = line.Remove(commentIndex, count - commentIndex);
                line = line.Trim();
                line = line.Replace("\\n", "\n");
                value = line;
                return 0;
            }
            else return 1;
        }
    }
}
