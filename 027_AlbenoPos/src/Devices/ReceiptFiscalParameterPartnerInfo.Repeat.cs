/*
 * Resolves a receipt's buyer id from one of three sources, tried in order: a preset buffer string,
 * manual entry when the buyer-id choice is Manual, or the partner's TAX_ID. ValidateMethod stores
 * the result in reader, and BufferWrapped returns it afterwards.
 */
using Albeno.Pos.UI.Forms;
using System.Windows.Forms;

namespace Albeno.Pos.Devices
{
    internal class ReceiptFiscalParameterPartnerInfo : IReceiptFiscalStringHelper
    {
        #region Fields
        private string reader;

        private PartnerInfo input;

        private IWin32Window owner;

        private string buffer;

        private readonly IBuyersIdButtonChoiceResult buyersIdChoiceResult;
        #endregion

        #region Constructors
        public ReceiptFiscalParameterPartnerInfo(PartnerInfo input, IWin32Window owner, string buffer,
            IBuyersIdButtonChoiceResult buyersIdChoiceResult)
        {
            this.input = input;
            this.owner = owner;
            this.buffer = buffer;
            this.buyersIdChoiceResult = buyersIdChoiceResult;
        }
        #endregion
        #region Interface IReceiptFiscalStringHelper
        public Errors ValidateMethod()
        {
            // A non-empty preset buffer wins outright, so no choice is asked for and no partner
            // data is read.
            if (!string.IsNullOrEmpty(this.buffer))
            {
                this.reader = this.buffer;
                return null;
            }
            var buttonChoiceResult = this.buyersIdChoiceResult.ButtonChoiceType();
            if (buttonChoiceResult == CashAccountBuyersIdButtonChoiceType.Manual)
            {
                IReceiptFiscalStringHelper fiscalStringHelper = new ReceiptFiscalParameterManual(this.owner);
                // The manual helper is wrapped in a ReceiptFiscalParameter, so ValidateComponents
                // shows the entry dialog. Any failure is replaced by a fixed buyer-id error.
                ReceiptFiscalParameter fiscalParameter = new ReceiptFiscalParameter(fiscalStringHelper);
                Errors errorsLocal = fiscalParameter.ValidateComponents();
                if (errorsLocal != null)
                {
                    return new Errors("NISTE UNELI NEOPHODNE PODATKE (ID KUPCA).");
                }
                else
                {
                    this.reader = fiscalParameter.BuyerIdWrapped;
                }
                return null;
            }
            // A null partner and a TAX_ID of zero return the same error.
            if (input == null)
            {
                return new Errors("Ne postoji podatak PIB partnera!");
            }
            if (input.TAX_ID == 0)
            {
                return new Errors("Ne postoji podatak PIB partnera!");
            }
            else
            {
                IBuyerIdMerger merger = new BuyerIdMergerId12(this.owner, PredefinedListBuyerIdType.PIB_KUPCA);
                // The numeric TAX_ID is turned into a string and merged with the PIB_KUPCA type.
                // The merger's output becomes the buyer id.
                this.reader = merger.Merge(input.TAX_ID.ToString());
                return null;
            }
        }

        public string BufferWrapped()
        {
            try
            {
                return this.reader;
            }
            catch
            {
                return this.reader;
            }
        }
        #endregion
    }

}
