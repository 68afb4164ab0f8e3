/*
 * Finishes an embassy sale for a TmSrb device. When a server connection exists, it loads the
 * draft's receipt header and items, fills in a default partner comment, sends a basket without a
 * receipt id generator, and marks the draft header. It then always prints a non-fiscal document,
 * adding two warning rows if the document could not be created. All state comes from the
 * constructor and is only read by ExecuteFinish.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    internal class EmbassyModelOnFinishSrb : IEmbassyModelOnFinish
    {
        #region Fields
        private EmbassiesNonFiscalModelConfiguration type;

        private IFiscal fiscal;

        private Host host;

        private Draft draft;

        private PartnersProxy partnerProxy;
        #endregion

        #region Constructors
        internal EmbassyModelOnFinishSrb(EmbassiesNonFiscalModelConfiguration type, IFiscal fiscal, Host host, Draft draft, PartnersProxy partnerProxy)
        {
            this.type = type;
            this.fiscal = fiscal;
            this.host = host;
            this.draft = draft;
            this.partnerProxy = partnerProxy;
        }
        #endregion

        #region Interface IEmbassyModelOnFinish
        public void ExecuteFinish(IWin32Window owner)
        {
            // Starts as true, so when there is no server the print below runs with no warning
            // rows.
            bool isCreateDocumentSuccessful = true;
            if (this.host.Server != null)
            {
                DocumentReceiptHeader documentReceiptHeader = new DocumentReceiptHeader();
                IList<DocumentReceiptItem> documentReceiptItems = new List<DocumentReceiptItem>();
                // Fills the two empty containers in place. A non-null Errors is logged and shown,
                // and it stops the basket call below.
                Errors errors = this.host.ReceiptHeaderAndItems(this.draft.Ptr, documentReceiptHeader, documentReceiptItems);
                if (errors != null)
                {
                    Logger.Log.Debug("ERROR Dokument ambasade (priprema podataka): " + errors.Message);
                    MessageAlert.Show(owner, errors.Message);
                    isCreateDocumentSuccessful = false;
                }
                try
                {
                    // Only an empty comment is replaced. With BuyerId "A1" and BuyerCostCenterId
                    // "B2" it becomes "~^A1~#B2". Any exception here is swallowed and the method
                    // carries on.
                    if (string.IsNullOrEmpty(partnerProxy.Comment))
                    {
                        partnerProxy.Comment = string.Format("~^{0}~#{1}", partnerProxy.BuyerId, partnerProxy.BuyerCostCenterId);
                    }
                }
                catch
                {
                }
                if (isCreateDocumentSuccessful)
                {
                    // The fiscalization parameter gets null instead of a receipt id generator. The
                    // other arguments are the comment set above, the chosen partner's Ptr, the
                    // user Ptr, the unit Ptr cast to int and the unit language.
                    if ((errors = this.host.Server.Basket(
                                documentReceiptHeader,
                                documentReceiptItems,
                                this.partnerProxy.Comment,
                                this.partnerProxy.PartnersResultProxy.Result.Ptr,
                                this.host.User.Ptr,
                                (int)this.host.User.Point.Sector.Unit.Ptr,
                                this.host.User.Point.Sector.Unit.Lang,
                                new Devices.ThermalPrinter.GenerateFiscalizationParameter(null))
                                ) != null)
                    {
                        if (Logger.Log.IsWarnEnabled)
                        {
                            Logger.Log.WarnFormat("Creating Document (draft) has failed. {0}", errors.Message);
                        }
                        isCreateDocumentSuccessful = false;
                    }
                }
                // Runs whenever a server exists, whether or not preparation or the basket
                // succeeded.
                this.host.InsertRacunZaglavljePodatak(this.draft.Ptr, InsertRacunZaglavljePodatakType.BacksOnReceiptNotAllowedViaPos, "1");
            }
            IEmbassiesNonFiscal embassiesNonFiscal = EmbassiesNonFiscalFactory.GetEmbassiesNonFiscal(this.host.GetCompany, this.fiscal, this.host, this.type, this.partnerProxy);
            List<string> additionalRows = null;
            if (!isCreateDocumentSuccessful)
            {
                additionalRows = new List<string>();
                additionalRows.Add("!!! DOKUMENT RAZDUZENJA NIJE");
                additionalRows.Add("    AUTOMATSKI FORMIRAN");
            }
            // additionalRows is null on success, so no extra rows are printed.
            embassiesNonFiscal.PrintNonFiscal(this.draft, additionalRows);
        }
        #endregion
    }
}
