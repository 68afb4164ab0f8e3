using Albeno.Pos.Devices;

namespace Albeno.Pos.StartLife
{
    internal interface IDraftRefundCommander
    { 
        /// <summary>
        /// Executes a draft refund against the given fiscal device and returns Errors.
        /// </summary>
        Errors ExecuteDraftOnRefund(IFiscal fiscal);
    }
}
