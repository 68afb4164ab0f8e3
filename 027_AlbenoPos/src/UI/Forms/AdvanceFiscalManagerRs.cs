/*
 * Lets the cashier apply a partner's earlier advance payments to the current receipt. Manage
 * fetches the partner's advances from the host server and shows them in a dialog. When chosen
 * advances have a positive total, it records them in an AdvanceFiscal, adds an advance payment
 * with reference tags to the draft and lowers the running total. Buffer and GetRequestParameters
 * then read that stored AdvanceFiscal, so Manage must run first for the same receipt.
 */
using System;
using Albeno.Pos.Hosts;
using System.Windows.Forms;
using Albeno.Pos.Devices;
using static Albeno.Pos.Search;
using ESIR_API;
using ESIR_API.Hosts;
using Host = Albeno.Pos.Hosts.Host;
using IServer = ESIR_API.Hosts.IServer;
using Albeno.Fiscal.Srb;

namespace Albeno.Pos.UI.Forms
{
    internal class AdvanceFiscalManagerRs : IAdvanceFiscalManager
    {
        private Host host;
        private PartnerInfo partnerInfo;
        private IWin32Window owner;
        /// <summary>
        /// Result of the last Manage call; null when no advance applies, which makes Buffer empty
        /// and GetRequestParameters do nothing.
        /// </summary>
        private AdvanceFiscal advanceFiscal;
        private int idPartner;
        private IServer server;

        internal AdvanceFiscalManagerRs(Host host, PartnerInfo partnerInfo, IWin32Window owner, int idPartner, IServer server)
        {
            this.host = host;
            this.partnerInfo = partnerInfo;
            this.owner = owner;
            this.idPartner = idPartner;
            this.server = server;
        }

        public Errors Manage(Albeno.Pos.Basket basket, Draft draft, ref decimal total, IDraftTaxCalculator taxCalculator)
        {
            // Cleared first so a previous receipt's advances never carry into this one; a null
            // basket leaves it null and Manage returns no error.
            advanceFiscal = null;

            if (basket != null)
            {
                Errors err;
                ResultCollection result = new ResultCollection();
                bool abort = false;
                string lastReferenceDocumentVoided = string.Empty;
                DateTime lastReferenceDocumentDateVoided = DateTime.MinValue;
                AdvanceCollection advances = null;
                // The dialog opens only when the server query succeeds and returns at least one
                // row; otherwise advances stays null.
                if ((err = this.host.Server.Advances(result, (int)this.host.User.Point.Sector.Unit.Ptr, this.host.User.Point.Sector.Unit.Lang, (int)this.host.User.Point.Sector.Ptr, idPartner)) == null && result.Count > 0)
                {
                    using (AdvancePayments advancePayments = new AdvancePayments(result, taxCalculator, host, server))
                    {
                        advancePayments.ShowDialog(this.owner);
                        advances = advancePayments.Advances;
                        abort = advancePayments.Abort;
                        lastReferenceDocumentVoided = advancePayments.LastReferenceDocumentVoided;
                        lastReferenceDocumentDateVoided = advancePayments.LastReferenceDocumentDateVoided;
                    }
                }
                if (abort)
                {
                    return new Errors("Odustali ste od kreiranja računa");
                }
                // An error whose Ptr is 70 is not returned; the sale continues without advances.
                if ((err != null) && (err.Ptr != 70))
                {
                    return err;
                }

                // Example: a total of 1000 and chosen advances totalling 300 give a remaining
                // amount of 700, passed as the third argument.
                if ((advances != null) && (advances.Count > 0) && (advances.Total > 0))
                {
                    advanceFiscal = new AdvanceFiscal(advances.Total, advances.TotalPDV, total - advances.Total, lastReferenceDocumentVoided, lastReferenceDocumentDateVoided, advances.GetIdDocumentsRequestDelimiter);
                }
            }

            if (advanceFiscal != null)
            {
                // The payment uses the sector's advance partner, which the factory guarantees is
                // non-null.
                Payment advancePayment = new Payment(this.host.User.Point.Sector.PartnerAdvance.Id, advanceFiscal.PayedInAdvanced, this.host.User.Point.Sector.PartnerAdvance.Fiscal);

                // The reference document and its date are carried as payment tags with codes 827
                // and 830.
                Payment.Tag referenceDoc = new Payment.Tag(new PaymentMethod.Tag(827, string.Empty, null)); ;
                referenceDoc.Buffer = advanceFiscal.ReferenceDoc;

                Payment.Tag referenceDateTime = new Payment.Tag(new PaymentMethod.Tag(830, string.Empty, null)); ;
                referenceDateTime.Buffer = advanceFiscal.ReferenceDateTime.ToString();

                advancePayment.Tags = new Payment.TagCollection(null);
                advancePayment.Tags.Add(referenceDoc);
                advancePayment.Tags.Add(referenceDateTime);

                advancePayment.Partner = idPartner;

                draft.Payments.Add(advancePayment);
                // The caller's total is lowered through ref by the advance amount, so later steps
                // see only what is still due.
                total = total - advanceFiscal.PayedInAdvanced;
            }

            return null;
        }

        public string Buffer
        {
            get 
            {
                if (advanceFiscal == null)
                {
                    return string.Empty;
                }
                return advanceFiscal.GetIdDocumentsParameter; 
            }
        }

        public void GetRequestParameters(Guid requestId, ref ReceiptsStatistics opens)
        {
            if (advanceFiscal != null)
            {
                // The invoice label joins the POS number with the receipt number minus one; for
                // example, PosNumber 3 and Receipt 15 give "[3-14]".
                opens.InvoiceRequestParameters = new InvoiceFiscalizationRequestAll(
                                            null,
                                            null,
                                            null,
                                            string.Format("[{0}-{1}]", this.host.PosNumber, this.host.User.Point.Receipt - 1),
                                            InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal,
                                            InvoiceFiscalizationRequest.TransactionTypeEnum.Sale,
                                            advanceFiscal.ReferenceDoc,
                                            advanceFiscal.ReferenceDateTime,
                                            requestId,
                                            this.host.User.Name,
                                            advanceFiscal.PayedInAdvanced,
                                            advanceFiscal.VatInAdvanced,
                                            advanceFiscal.ToBePayed);
            }
        }
    }
}
