/*
 * A fallback configuration for when service printing is not set up. Ok reports true, but ResultOK
 * never approves a print and the cash-account button is never shown. The port is 0, the address is
 * empty, and the mode and user key stay at their defaults.
 */
using System;
using System.Windows.Forms;


namespace Albeno.Pos.LoyaltyWeb
{
    class PrintViaServiceConfigurationNone: IPrintViaServiceConfiguration
    {
        private Int32 port;
        private String ipHost = String.Empty;
        private PrintViaServiceType getPrintViaServiceType;
        private Int32 hostUserPtr;

        public Boolean Ok()
        {
            return true;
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
        /// Always false, so no print through the service goes ahead with this configuration.
        /// </summary>
        public Boolean ResultOK(IWin32Window owner, Int32 label)
        {
            return false;
        }

        public Boolean VisibleCashAccountButton(ReceiptCopyOutput receiptCopyOutput)
        {
            return false;
        }
    }
}
