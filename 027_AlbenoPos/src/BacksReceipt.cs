/*
 * Opens the receipt-based refund dialog, first triggering an on-demand server request when the
 * fiscal device is a TmSrb or fiscalizes online. All constructor arguments are only stored and
 * handed unchanged to the Backs form, so this class decides nothing about the refund itself.
 */
namespace Albeno.Pos
{
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI.Forms;
    using System.Windows.Forms;

    internal class BacksReceipt : IBacksGenerator
    {
        private int model;
        private int header;
        private Host host;
        private Albeno.Pos.Devices.IFiscal fiscal;
        private Albeno.Pos.Devices.Deposit deposit;
        private ILoyaltyCardValidator loyaltyCardValidator;
        private string agentIp;
        private SetBacksReturnedGoods returnedGoods;

        internal BacksReceipt(int model, int header, Host host, Albeno.Pos.Devices.IFiscal fiscal, Albeno.Pos.Devices.Deposit deposit, ILoyaltyCardValidator loyaltyCardValidator, string agentIp, SetBacksReturnedGoods returnedGoods)
        {
            this.model = model;
            this.header = header;
            this.host = host;
            this.fiscal = fiscal;
            this.deposit = deposit;
            this.loyaltyCardValidator = loyaltyCardValidator;
            this.agentIp = agentIp;
            this.returnedGoods = returnedGoods;
        }

        public void Execute(IWin32Window owner)
        {
            // Either condition still needs a server; without host.Server the dialog opens but the
            // request is skipped.
            if ((this.fiscal is Albeno.Pos.Devices.TmSrb) || this.fiscal.OnLineFiscalization)
            {
                if (this.host.Server != null)
                {
                    IRequestOnDemand requestOnDemand = new RequestOnDemandFactory().Create(this.host, agentIp);
                    requestOnDemand.Request();
                }
            }
            // The form is shown modally, so Execute returns only after it closes.
            Backs backs = new Backs(model, header, host, fiscal, deposit, loyaltyCardValidator, agentIp, returnedGoods);
            backs.ShowDialog(owner);
        }
    }
}
