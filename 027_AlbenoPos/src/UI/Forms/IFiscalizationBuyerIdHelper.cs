using System.Windows.Forms;
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Validates the buyer id over an owner window, executes it on a fiscal device with backs, and
    /// exposes a NonFiscalSlipMI flag.
    /// </summary>
    internal interface IFiscalizationBuyerIdHelper
    {
        bool Validate(IWin32Window owner);
        Errors Execute(IFiscal fiscal, BackCollection backs);
        bool NonFiscalSlipMI { get; }
    }
}
