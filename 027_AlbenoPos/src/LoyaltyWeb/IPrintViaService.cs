/*
 * Printing through a service. TaskPrinter takes long parameters and TaskV3Header takes a
 * dropServer value, and each returns a bool and uses an IPrintViaServiceConfiguration. That
 * configuration supplies IpHost, Port, HostUserPtr and a PrintViaServiceType, plus the Ok,
 * ResultOK and cash account button checks.
 */
using System.CodeDom.Compiler;
using System.Web.Services;
using Albeno.Pos.Configuration;


using System.Windows.Forms;


using Albeno.Pos.Devices;

namespace Albeno.Pos.LoyaltyWeb
{
    interface IPrintViaService
    {
        bool TaskPrinter(long[] parameters, IPrintViaServiceConfiguration printViaServiceConfiguration);

        bool TaskV3Header(long dropServer, IPrintViaServiceConfiguration printViaServiceConfiguration);
    }

    interface IPrintViaServiceConfiguration
    {
        bool Ok();
        int Port { get; }
        string IpHost { get; }
        int HostUserPtr { get; }
        PrintViaServiceType GetPrintViaServiceType { get; }

        bool ResultOK(IWin32Window owner, int label);
        bool VisibleCashAccountButton(ReceiptCopyOutput receiptCopyOutput);
    }
}
