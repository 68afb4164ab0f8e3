/*
 * Reads the Windows print service settings for a point of sale once, at construction: the port,
 * the host address and the print mode taken from a static item. It then answers two questions.
 * ResultOK decides whether a print should go ahead, asking the user first in Dialog mode.
 * VisibleCashAccountButton decides whether the cash-account button is shown. Ok reports whether a
 * host address is known.
 */
using System;
using System.Windows.Forms;

using Albeno.Pos.Hosts;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.LoyaltyWeb
{
    class PrintViaServiceConfiguration : IPrintViaServiceConfiguration
    {
        private IPosConfiguration posConfiguration;
        private Int32 port;
        private String ipHost = String.Empty;
        private PrintViaServiceType getPrintViaServiceType;
        private Host host;
        private Int32 hostUserPtr;

        internal PrintViaServiceConfiguration(IPosConfiguration posConfiguration, Host host)
        {
            this.posConfiguration = posConfiguration;
            this.host = host;
            // The user key is captured at construction, so a later change of user on the host is
            // not reflected.
            this.hostUserPtr = host.User.Ptr;
            Check();
        }

        /// <summary>
        /// A configuration counts as usable only when a non-empty host address was read.
        /// </summary>
        public Boolean Ok()
        {
            if (ipHost == String.Empty)
            {
                return false;
            }
            return true;
        }

        private void Check()
        {
            try
            {
                // A missing or non-numeric port value throws here and falls back to 5165.
                port = Convert.ToInt32(posConfiguration.Winservice.Port);
            }
            catch
            {
                Int32 defaultPort = 5165;
                port = defaultPort;
            }

            try
            {
                // If reading the address fails, the address is left empty, and Ok then returns
                // false.
                ipHost = posConfiguration.Winservice.Iphost;
            }
            catch (Exception ex)
            {
                ipHost = String.Empty;
            }

            // A value of "1" selects direct printing and "2" selects printing after a confirmation
            // dialog. Any other value leaves the field at the enum's default.
            var printViaServiceStatusCode = host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService);
            if (printViaServiceStatusCode == "1")
            {
                this.getPrintViaServiceType = PrintViaServiceType.DirectPrint;
            }
            if (printViaServiceStatusCode == "2")
            {
                this.getPrintViaServiceType = PrintViaServiceType.Dialog;
            }
        }


       public Int32 Port
        {
            get { return port; }
        }

        public String IpHost 
        {
            get
            {
                return ipHost;
            }
        }

        public PrintViaServiceType GetPrintViaServiceType
        {
            get
            {
                return getPrintViaServiceType;
            }
        }

        public Int32 HostUserPtr
        {
            get
            {
                return hostUserPtr;
            }
        }


        /// <summary>
        /// In Dialog mode the user confirms through Permit, using the text at the given label index
        /// in the UI string list. In any other mode the result is Ok without asking.
        /// </summary>
        public Boolean ResultOK(IWin32Window owner, Int32 label)
        {
            ThreeStateResultType result;
            if (this.getPrintViaServiceType == PrintViaServiceType.Dialog)
            {
                if (Permit.Show(owner, Albeno.Pos.UI.Strings.List[label], String.Empty))
                {
                    result = ThreeStateResultType.Ok;
                }
                else
                {
                    result = ThreeStateResultType.Cancel;
                }
            }
            else
            {
                result = ThreeStateResultType.Ok;
            }
            return result == ThreeStateResultType.Ok;
        }

        public Boolean VisibleCashAccountButton(ReceiptCopyOutput receiptCopyOutput)
        {
            // The printer-name match ignores case, because the name is upper-cased before it is
            // compared.
            if (posConfiguration.Printer.Name.ToUpper() == "TMSRB")
            {
                return true;
            }

            // The button is also shown when the receipt output is set to the fiscal printer or to
            // both outputs, or when either service print mode is active. Otherwise it is hidden.
            if (receiptCopyOutput.ReceiptOutputConfiguration == ReceiptCopyOutputType.FiscalPrinter ||
                receiptCopyOutput.ReceiptOutputConfiguration == ReceiptCopyOutputType.Both)
            {
                return true;
            }
            if ((this.getPrintViaServiceType == PrintViaServiceType.Dialog)
                    || (this.getPrintViaServiceType == PrintViaServiceType.DirectPrint))
            {
                return true;
            }
            return false;
        }
        
    }
}
