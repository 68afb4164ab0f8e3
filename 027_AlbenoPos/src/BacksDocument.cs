/*
 * Runs a refund of a document chosen from the back office. A manager dialog picks the document,
 * the buyer data on it is validated, the refund is recorded through the host, fiscalized, and then
 * confirmed to the server. Each step runs only if the one before it passed, and failures of the
 * host, fiscal and server steps are logged and shown to the operator. The injected fiscal device,
 * deposit and returned-goods settings are held for the single Generate call that Execute forwards
 * to.
 */
namespace Albeno.Pos
{
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI.Forms;
    using Albeno.Pos.ProfitApp;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using ESIR_API.Fiscals;
    using System.Collections.Generic;

    /// <summary>
    /// Refund generator for the back-office document path; it keeps no state beyond its constructor
    /// arguments.
    /// </summary>
    internal class BacksDocument : IBacksGenerator
    {
        private Host host;
        private Albeno.Pos.Devices.IFiscal fiscal;
        private Albeno.Pos.Devices.Deposit deposit;
        private SetBacksReturnedGoods returnedGoods;

        internal BacksDocument(Host host, Albeno.Pos.Devices.IFiscal fiscal, Albeno.Pos.Devices.Deposit deposit, SetBacksReturnedGoods returnedGoods)
        {
            this.host = host;
            this.fiscal = fiscal;
            this.deposit = deposit;
            this.returnedGoods = returnedGoods;
        }

        private void Generate(IWin32Window owner)
        {
            IBacksManager backsManager = new BacksManagerDocument(host, owner, deposit);
            // A null manager result is logged as a regular abort and ends the method before
            // anything is recorded.
            BacksDocumentManager backsDocumentManager = backsManager.Get();
            if (backsDocumentManager == null)
            {
                AlbenoCommunication.Logger.Log.Debug("BacksDocument.Generate() backsDocumentManager parameter is null /Regular abort/");
                return;
            }
            Errors errors;
            BackCollection backsCollection = backsDocumentManager.Backs;
            backsCollection.GuidReceiptHeader = backsDocumentManager.Backs.GuidReceiptHeader;
            backsCollection.AgentForced = backsDocumentManager.Backs.AgentForced;
            backsCollection.IKOF = backsDocumentManager.Backs.IKOF;
            backsCollection.DatumVremeRef = backsDocumentManager.Backs.DatumVremeRef;
            backsCollection.Datum_ZatvaranjaRacuna = backsDocumentManager.Backs.Datum_ZatvaranjaRacuna;
            backsCollection.PIB = backsDocumentManager.Backs.PIB;
            backsCollection.BufferCodeStartLife = backsDocumentManager.Backs.BufferCodeStartLife;
            // Payments are taken from the manager rather than from the Backs collection itself.
            backsCollection.BacksDocumentPayments = backsDocumentManager.Payments;
            backsCollection.JIKR = backsDocumentManager.Backs.JIKR;
            backsCollection.GuidDocumentReference = backsDocumentManager.Backs.GuidDocumentReference;
            // A fresh ProfitApp response object is attached before host.Back, whose integrator
            // list below enables ProfitApp for this insert.
            backsCollection.ProfitAppOnBacks = new ProfitAppResponseOnBacks();
            // If reading PaymentBacksSpecial throws, the refund continues with 0 instead of
            // aborting.
            try
            {
                backsCollection.PaymentBacksSpecial = backsDocumentManager.Backs.PaymentBacksSpecial;
            }
            catch
            {
                backsCollection.PaymentBacksSpecial = 0;
            }

            bool fiscalizeIncorrectJikr = true;
            // The helper is built from the referenced receipt's JIKR, reference date-time and PIB
            // with the OnImportBacks validator type, and the same instance is reused for
            // fiscalization after the host step.
            IFiscalizationBuyerIdHelper fiscalizationBuyerIdHelper = new FiscalizationBackOfficeBuyerIdHelper(
                host,
                new FiscalizationBuyerIdParameters(
                    backsCollection.JIKR, 
                    backsCollection.DatumVremeRef, 
                    backsCollection.PIB, 
                    InvoiceRequestValidatorType.OnImportBacks));
            // A false result ends Generate here: nothing is recorded, fiscalized or sent to the
            // server.
            fiscalizeIncorrectJikr = fiscalizationBuyerIdHelper.Validate(owner);
            if (fiscalizeIncorrectJikr)
            {
                // The payment id comes from the returned-goods settings and replaces whatever the
                // document carried.
                backsCollection.IdPaymentBacks = returnedGoods.BacksPaymentId;
                // One timestamp taken here is passed to host.Back as the refund time.
                DateTime dateTimeBack = DateTime.Now;
                Albeno.Pos.ApiComponent.BacksOnInsertApiItemCollection backsOnInsertIntegratorApiCollection = new Albeno.Pos.ApiComponent.BacksOnInsertApiItemCollection();
                backsOnInsertIntegratorApiCollection.Add(Albeno.Pos.ApiComponent.BacksOnInsertApiType.ProfitApp, new Albeno.Pos.ApiComponent.BacksOnInsertApiItem(Albeno.Pos.ApiComponent.BacksOnInsertApiType.ProfitApp, true));
                // A null Errors means success throughout this method; a non-null value carries the
                // message shown to the operator.
                errors = host.Back(backsCollection, dateTimeBack, backsOnInsertIntegratorApiCollection);
                if (errors == null)
                {
                    errors = fiscalizationBuyerIdHelper.Execute(fiscal, backsCollection);
                    AlbenoCommunication.Logger.Log.Debug("BacksDocument.Generate() fiscalizationBuyerIdHelper.Execute()");
                    bool onlineFinished = true; // ukoliko se dogodi greška, poništavamo proces povrata lokalno
                    if (errors != null)
                    {
                        // Only Ptr -201 stops the process: onlineFinished becomes false, the
                        // message gets the fiscalization-error prefix, and BackFinish is skipped.
                        // Any other fiscal error is shown without the prefix and the refund still
                        // goes on to be finished on the server.
                        if (errors.Ptr == -201)
                        {
                            onlineFinished = false;
                        }
                        Albeno.Pos.UI.Forms.MessageAlert.Show(owner, (!onlineFinished ? "Greška prilikom fiskalizacije povrata sa Backoffice-a:\n\n" : string.Empty) + errors.Message);
                        AlbenoCommunication.Logger.Log.Debug("BacksDocument.Generate() fiscalizationBuyerIdHelper.Execute()  [Error] ==> " + errors.Message);
                    }
                    if (onlineFinished)
                    {
                        // The referenced document GUID is stored as header data on the local
                        // refund receipt (backsCollection.Ptr) before the server is called,
                        // linking the two.
                        host.InsertRacunZaglavljePodatak(backsCollection.Ptr, InsertRacunZaglavljePodatakType.DocumentGuidOnImportBacks, backsCollection.GuidDocumentReference.ToString());
                        // The server call uses the manager's Ptr, not the receipt's, together with
                        // the user's unit, language, user, POS number and the new refund receipt
                        // GUID.
                        errors = host.Server.BackFinish(backsDocumentManager.Ptr, (int)host.User.Point.Sector.Unit.Ptr, host.User.Point.Sector.Unit.Lang, host.User.Ptr, host.PosNumber, backsCollection.GuidReceiptBacksNew);
                        AlbenoCommunication.Logger.Log.Debug("host.Server.BackFinish, Ptr = " + backsDocumentManager.Ptr);
                        if (errors != null)
                        {
                            AlbenoCommunication.Logger.Log.Debug("host.Server.BackFinish [Error] ==> " + errors.Message);
                            Albeno.Pos.UI.Forms.Message.Show(owner, Albeno.Pos.UI.Strings.List[2], "Greška prilikom obrade povrata na Backoffice-u", errors.Message);
                            return;
                        }
                        AlbenoCommunication.Logger.Log.Debug("host.Server.BackFinish [OK]");
                        // Success is reported with a coloured alert and the method returns.
                        MessageAlert.Show(owner, "Povrat sa Backoffice-a uspešno završen", SystemColors.Control, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(255, 255, 192));
                        return;
                    }
                }
                else
                {
                    AlbenoCommunication.Logger.Log.Debug("host.Back [Error] ==> " + errors.Message);
                    Albeno.Pos.UI.Forms.Message.Show(owner, Albeno.Pos.UI.Strings.List[2], "Greška prilikom obrade povrata sa Backoffice-a", errors.Message);
                }
            }
        }

        public void Execute(IWin32Window owner)
        {
            Generate(owner);
        }
    }
}
