/*
 * Finishes an embassy sale on a device with online fiscalization. When a server connection exists,
 * it loads the draft's receipt header and items, sends them as a basket with a generated
 * fiscalization receipt id, and marks the draft header. It then always prints a non-fiscal
 * document, adding two warning rows if the document could not be created. All state comes from the
 * constructor and is only read by ExecuteFinish.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    internal class EmbassyModelOnFinishMne : IEmbassyModelOnFinish
    {
        #region Fields
        private EmbassiesNonFiscalModelConfiguration type;

        private IFiscal fiscal;

        private Host host;

        private Draft draft;

        private PartnersProxy partnerProxy;
        #endregion

        #region Constructors
        internal EmbassyModelOnFinishMne(EmbassiesNonFiscalModelConfiguration type, IFiscal fiscal, Host host, Draft draft, PartnersProxy partnerProxy)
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
            // Starts as true, so without a server the print below runs with no warning rows.
            bool isCreateDocumentSuccessful = true;
            if (this.host.Server != null)
            {
                DocumentReceiptHeader documentReceiptHeader = new DocumentReceiptHeader();
                IList<DocumentReceiptItem> documentReceiptItems = new List<DocumentReceiptItem>();
                // Fills the two empty containers in place from the draft. A non-null Errors means
                // the data could not be prepared: it is logged and shown to the user, and the
                // basket call is skipped.
                Errors errors = this.host.ReceiptHeaderAndItems(this.draft.Ptr, documentReceiptHeader, documentReceiptItems);
                if (errors != null)
                {
                    Logger.Log.Debug("ERROR Dokument ambasade (priprema podataka): " + errors.Message);
                    MessageAlert.Show(owner, errors.Message);
                    isCreateDocumentSuccessful = false;
                }
                // Built from the company's business unit code and the user's point code, even when
                // preparation has already failed.
                IGenerateFiscalizationReceiptId fiscalizationReceiptId = new GenerateReceiptIdMne(this.host.GetCompany.PUBusinessUnitCode, this.host.User.Point.PUTcrCode);
                if (isCreateDocumentSuccessful)
                {
                    // Reuses errors through assignment inside the condition. The basket gets the
                    // partner comment, the chosen partner's Ptr, the user Ptr, the unit Ptr cast
                    // to int and the unit language.
                    if ((errors = this.host.Server.Basket(
                                documentReceiptHeader,
                                documentReceiptItems,
                                this.partnerProxy.Comment,
                                this.partnerProxy.PartnersResultProxy.Result.Ptr,
                                this.host.User.Ptr,
                                (int)this.host.User.Point.Sector.Unit.Ptr,
                                this.host.User.Point.Sector.Unit.Lang,
                                new GenerateFiscalizationParameter(fiscalizationReceiptId))
                                ) != null)
                    {
                        if (Logger.Log.IsWarnEnabled)
                        {
                            Logger.Log.WarnFormat("Creating Document (draft) has failed. {0}", errors.Message);
                        }
                        isCreateDocumentSuccessful = false;
                    }
                }
                // Runs whenever a server exists, even after preparation or the basket call failed.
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
            // additionalRows stays null on success, so the printer gets no extra rows.
            embassiesNonFiscal.PrintNonFiscal(this.draft, additionalRows);
        }
        #endregion
    }
}
