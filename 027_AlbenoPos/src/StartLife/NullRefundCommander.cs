/*
 * A refund commander that does nothing and reports no error by returning null.
 */
namespace Albeno.Pos.StartLife
{
    class NullRefundCommander : IDraftRefundCommander
    {
        public Errors ExecuteDraftOnRefund(Albeno.Pos.Devices.IFiscal fiscal)
        {
            return null;
        }
    }
}
