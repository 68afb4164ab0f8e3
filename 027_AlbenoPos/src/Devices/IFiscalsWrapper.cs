/*
 * UI entry points that each take an IWin32Window owner; OnDuplicate also takes a host IP string
 * and a Host. Three read-only int properties go with them.
 */
namespace Albeno.Pos.Devices {
    using Albeno.Pos.Hosts;
    using System.Windows.Forms;
    using Albeno.Pos.Devices.ThermalPrinter;

    internal interface IFiscalsWrapper {
        void OnPrintDiagnostic(IWin32Window owner);
        void OnSolds(IWin32Window owner);
        void OnRecords(IWin32Window owner);
        void OnDuplicate(IWin32Window owner, string hostIp, Host host);

        int OnDiagnosticPtr { get; }
        int OnReportXPtr { get; }
        int OnReportZPtr { get; }
    }
}
