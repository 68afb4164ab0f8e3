using System;
using System.Collections.Generic;
using System.Linq;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Devices
{
    internal class FiscalWriterScoPassCodeFactory
    {
        /// <summary>
        /// class factory to crate a IFiscalWriter
        /// </summary>
        /// <param name="host"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        internal IFiscalWriter Create(Host host, IPosConfiguration configuration)
        {
            // Printer names are compared in lower case, which matches the lower-case constants in
            // FiscalWriterHelperPrinters.
            var printerName = configuration.Printer.Name.ToLower();
            // All three conditions must hold: this is a SCO till, the printer supports the pass
            // code, and the feature is enabled. Otherwise nothing extra is printed.
            if (SCO.Configuration.JE_SCO && this.PrinterValidate(printerName) && this.HasConfiguration(host, FiscalWriterType.PrintBarCodeExitOnSco))
            {
                // Without SCO configuration the format stays empty, and the printer-specific
                // default short code is used.
                string buffer = configuration.Sco == null ? string.Empty : configuration.Sco.ScoBarCodeGateExitFormat;
                var configBill = this.CustomConfiguration(buffer);
                IGenerateCodeScoGate codeGenerator = null;
                // An empty or unparsable format string produces no entries. codeGenerator then
                // stays null, and the short generator is chosen later.
                if (configBill.Count > 0)
                {
                    codeGenerator = new CustomCodeScoGate(host, configBill);
                }
                return new FiscalWriterScoPassCode(this.PrinterScoPassCodeType(printerName, host, codeGenerator));
            }
            return new FiscalWriterNull();
        }

        /// <summary>
        /// check if printer support for exit_pass_code
        /// </summary>
        /// <param name="printerName"></param>
        /// <returns></returns>
        private bool PrinterValidate(string printerName)
        {
            // Only FP600, GP550, NCR7199 and tmsrb can print the exit pass code. Any other printer
            // gets no writer.
            if (printerName == FiscalWriterHelperPrinters.FP600 || printerName == FiscalWriterHelperPrinters.GP550 || printerName == FiscalWriterHelperPrinters.NCR7199
                || printerName == FiscalWriterHelperPrinters.ONLINEFISC_RS)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// select printer to send command exit_pass_code
        /// some printers does not support the command
        /// of printing pass_code in the header or in the footer of the receipt
        /// those printers print on an additional paper 
        /// </summary>
        /// <param name="printerName"></param>
        /// <param name="host"></param>
        /// <param name="generateCode"></param>
        /// <returns></returns>
        private IScoPassCodeManager PrinterScoPassCodeType(string printerName, Host host, IGenerateCodeScoGate generateCode)
        {
            // NCR7199 and tmsrb are sent raw printer bytes. FP600 and GP550 use the fiscal
            // bar-code command through ScoPassCodeShort.
            if (printerName == FiscalWriterHelperPrinters.NCR7199 || printerName == FiscalWriterHelperPrinters.ONLINEFISC_RS)
            {
                return new ScoPassCodeRaw(generateCode ?? new ShortCodeScoGate(host));
            }
            return new ScoPassCodeShort(generateCode ?? new ShortCodeScoGate(host));
        }

        /// <summary>
        /// check if feature is activated
        /// </summary>
        /// <param name="host"></param>
        /// <param name="fkSt"></param>
        /// <returns></returns>
        private bool HasConfiguration(Host host, FiscalWriterType fkSt)
        {
            // A true static item enables the feature without a database query. Otherwise the
            // organisational-unit function decides.
            if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableBarCodeExitPrintOnSco))
            {
                return true;
            }
            string query = string.Format("select hubie.[dbo].[fn_GetOrgJedinicaPodatak] (1, {0}, {1})", host.User.Point.Sector.Ptr, (int)fkSt);
            try
            {
                object result = Sql.VratiPodatakExecuteText(query);
                // Only the value 1 enables the feature. Any other value, or an exception from the
                // query, disables it.
                if (Converter.Convert2Int(result) == 1)
                {
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// set the context of bar code SCO_GATE_EXIT
        /// </summary>
        /// <param name="buffer">config input</param>
        /// <returns></returns>
        private IDictionary<string, int> CustomConfiguration(string buffer)
        {
            // Parses a format such as "OJ:3;BK:2;SC:2" into field-to-length pairs. Parts that do
            // not split into exactly two pieces are skipped.
            var dictionary = new Dictionary<string, int>();
            if (!string.IsNullOrEmpty(buffer))
            {
                var split = buffer.Split(';');
                foreach (var s in split)
                {
                    var arr = s.Split(':');
                    if (arr.Count() == 2)
                    {
                        // A key that appears twice makes Add throw ArgumentException, and Create
                        // does not catch it.
                        dictionary.Add(arr[0], Converter.Convert2Int(arr[1]));
                    }
                }
            }
            return dictionary;
        }
    }
}
