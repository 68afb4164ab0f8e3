/*
 * Runs a refund of a back-office document bill at the till and, when the fiscal device is set for
 * it, prints a matching fiscal receipt. Execute calls Generate, which may let the user pick a
 * sector and then loads the document through BacksManagerDocumentBill. Generate then validates
 * embassy and buyer data, asks the server for the refund status and records the refund through
 * host.Back. After that it prints the fiscal receipt through VoidReceiptOnBacks, reports
 * completion to the server and credits card payments back to internal cards, printing slips. The
 * printer helpers share the fiscal field and retry through Loop, which asks the user and re-checks
 * device status and serial. OnSkip unwinds a half-built fiscal receipt when adding items or
 * closing it fails.
 */
using System;
using System.Collections.Specialized;

using Albeno.Pos.Devices;

using Albeno.Pos.CardsServer;

using Albeno.Pos.ApiComponent;

using Albeno.Pos.UI.Forms;
using Albeno.Pos.ProfitApp;
using System.Drawing;
using Albeno.Pos.Hosts;
using Deposit = Albeno.Pos.Devices.Deposit;
using Card = Albeno.Pos.CardsServer.Card;

namespace Albeno.Pos
{
    /// <summary>
    /// Refund generator for a document bill. The constructor fills every field; Generate may later
    /// overwrite sector and sectorName with the user's choice before they are passed to the
    /// manager.
    /// </summary>
    internal class BacksDocumentBill : IBacksGenerator
    {
        /// <summary>
        /// Supplies the user, point, server, card reader and refund recording used throughout
        /// Generate and the printer helpers.
        /// </summary>
        private Host host;
        /// <summary>
        /// The fiscal printer that every print, register, close and recovery call in this class
        /// goes through.
        /// </summary>
        private IFiscal fiscal;
        private Deposit deposit;
        /// <summary>
        /// Sector pointer passed to BacksManagerDocumentBill; it starts as the user's point sector
        /// and is replaced only by a positive choice from the dialog.
        /// </summary>
        private int sector;
        private string sectorName;
        /// <summary>
        /// Candidate sectors offered in the choice dialog; an empty collection skips the dialog
        /// entirely.
        /// </summary>
        private Search.ResultCollection results;

        /// <summary>
        /// Uses an empty result collection, so Generate keeps the sector of the user's point and
        /// shows no sector dialog.
        /// </summary>
        internal BacksDocumentBill(Host host, IFiscal fiscal, Deposit deposit)
            : this(host, fiscal, deposit, new Search.ResultCollection()) { }

        internal BacksDocumentBill(Host host, IFiscal fiscal, Deposit deposit, Search.ResultCollection results)
        {
            this.host = host;
            this.fiscal = fiscal;
            this.deposit = deposit;
            // Defaults taken from the logged-in user's point, kept unless the user picks another
            // sector in Generate.
            sector = (int)host.User.Point.Sector.Ptr;
            sectorName = host.User.Point.Sector.Name;
            this.results = results;
        }

        /// <summary>
        /// Runs the whole refund in a fixed order: sector choice, document load, embassy
        /// validation, IKOF and buyer checks, server status check, host.Back, fiscal receipt,
        /// buyer-id fiscalization, server finish, card credits. Each step that fails shows a
        /// message and returns, so later steps never run on a half-checked refund.
        /// </summary>
        private void Generate(System.Windows.Forms.IWin32Window owner)
        {
            // ------------------------------------------------------------------------------------------ CHOICES (IF RESULTS ARE AVAILABLE)
            if (results.Count > 0)
            {
                // One choice per search result, in the collection's order.
                System.Collections.Generic.IList<BacksChoice> dataSource = new System.Collections.Generic.List<BacksChoice>();

                foreach (Search.Result result in results)
                {
                    // The choice key is the result's Ptr, while the label shows its Id and Name;
                    // for example Id 12 and Name "Shop" give the label "[12] Shop".
                    dataSource.Add(new BacksChoice() { Id = result.Ptr, Name = string.Format("[{0}] {1}", result.Id, result.Name) });
                }

                using (BacksChoices backsChoices = new BacksChoices(978, dataSource))
                {
                    backsChoices.ShowDialog();

                    // Only a positive code replaces the sector; zero or less, including a code
                    // that does not convert to a positive number, keeps the sector from the user's
                    // point.
                    int selectedChoiceId = SCO.Converter.Convert2Int(backsChoices.SelectedCode);

                    if (selectedChoiceId > 0)
                    {
                        sector = selectedChoiceId;
                        sectorName = backsChoices.SelectedLabel;
                    }
                }
            }
            //// ------------------------------------------------------------------------------------------- ENUM
            IBacksManager backsManager = new BacksManagerDocumentBill(host, owner, deposit, sector, sectorName);
            // Builds the refund from the chosen sector; a null result is logged as a regular abort
            // and ends Generate quietly, without a message box.
            BacksDocumentManager backsDocumentManager = backsManager.Get();

            if (backsDocumentManager == null)
            {
                Logger.Log.Debug("BacksManagerDocumentBill.Generate() backsDocumentManager parameter is null /Regular abort/");
                return;
            }

            /////// ------------------------------------------------------------------------------------------- EXECUTE            
            BackCollection _backs = (backsDocumentManager.Backs as BackCollection);

            // The header fields of the loaded document are copied onto the collection that
            // host.Back and the fiscal helpers use below.
            _backs.GuidReceiptHeader = backsDocumentManager.Backs.GuidReceiptHeader;
            _backs.AgentForced = backsDocumentManager.Backs.AgentForced;
            _backs.IKOF = backsDocumentManager.Backs.IKOF;
            _backs.DatumVremeRef = backsDocumentManager.Backs.DatumVremeRef;
            _backs.Datum_ZatvaranjaRacuna = backsDocumentManager.Backs.Datum_ZatvaranjaRacuna;
            _backs.PIB = backsDocumentManager.Backs.PIB;
            _backs.BufferCodeStartLife = backsDocumentManager.Backs.BufferCodeStartLife;
            // These payments drive both the fiscal payment registration in VoidReceiptOnBacks and
            // the card-credit loop further down.
            _backs.BacksDocumentPayments = backsDocumentManager.Payments;
            _backs.JIKR = backsDocumentManager.Backs.JIKR;
            _backs.GuidDocumentReference = backsDocumentManager.Backs.GuidDocumentReference;
            // Starts with a fresh ProfitApp response and a special payment amount of zero for this
            // refund.
            _backs.ProfitAppOnBacks = new ProfitAppResponseOnBacks();
            _backs.PaymentBacksSpecial = 0;

            // ---- NEW (STORE BUYER INFO DATA)
            _backs.AmbasadePodatak1 = backsDocumentManager.Backs.AmbasadePodatak1;
            _backs.AmbasadePodatak2 = backsDocumentManager.Backs.AmbasadePodatak2;
            _backs.AmbasadePodatak3 = backsDocumentManager.Backs.AmbasadePodatak3;
            _backs.AmbasadePodatak4 = backsDocumentManager.Backs.AmbasadePodatak4;
            _backs.NazivPartnerAmbasada = backsDocumentManager.Backs.NazivPartnerAmbasada;

            // Both helpers read the buyer data set just above, so those assignments have to come
            // first.
            IRefundDocumentBillEmbassiesHelper refundDocumentBillEmbassiesHelper = new RefundDocumentBillEmbassiesHelperFactory().Create(_backs, fiscal);

            EmbassiesNonFiscalModelConfiguration embassymodelConfiguration = refundDocumentBillEmbassiesHelper.Model;

            IRefundDocumentBillValidator refundDocumentBillValidator = new RefundDocumentBillValidatorFactory().Create(embassymodelConfiguration, _backs, fiscal);
            // A non-null result lists the missing embassy data; Generate then stops before any
            // server or fiscal call.
            Errors refundDocumentBillValidatorErrors = refundDocumentBillValidator.ValidateEmbassyData();

            if (refundDocumentBillValidatorErrors != null)
            {
                Logger.Log.Debug("BacksManagerDocumentBill.Generate() IRefundDocumentBillValidator ValidateEmbassyData failed ==> " + refundDocumentBillValidatorErrors.Message);

                Message.Show(
                    owner,
                    UI.Strings.List[2],
                    "Greška prilikom obrade povrata na Backoffice-u",
                    "Nedostaju podaci za fiskalizaciju povrata ambasadi:" + Environment.NewLine + refundDocumentBillValidatorErrors.Message);

                return;
            }

            // Built here so that Validate can run before recording and Execute can run after the
            // fiscal receipt.
            IFiscalizationBuyerIdHelper fiscalizationBuyerIdHelper = new RefundDocumentBillBuyerIdHelperFactory().Create(host, embassymodelConfiguration, _backs, fiscal);
            bool proceed = true;

            // ---- NEW (STORE BUYER INFO DATA)
            if (fiscal.OnLineFiscalization && string.IsNullOrEmpty(_backs.IKOF))
            {
                proceed = false;

                Logger.Log.Debug("MISSING DATA (IKOF). REFUND IS ABORTED [BacksDocumentBill]");

                MessageAlert.Show(owner, "NEDOSTAJE PODATAK IKOF." + Environment.NewLine + "POVRAT SA KASE NIJE MOGUĆ.");
            }
            else
            {
                // Lets the helper ask for or check buyer data; false stops the refund with nothing
                // recorded.
                proceed = fiscalizationBuyerIdHelper.Validate(owner);
            }

            if (proceed)
            {
                // Cleared before host.Back records the refund.
                _backs.IdPaymentBacks = 0;

                // Taken once, so host.Back and statistics.ReceiptCreated share the same timestamp.
                System.DateTime backsOn = System.DateTime.Now;


                BacksOnInsertApiItemCollection backsOnInsertApi = new BacksOnInsertApiItemCollection();
                // Only the ProfitApp entry is registered up front; after host.Back, the
                // StartLifeSlip entries are read from this same collection for printing.
                backsOnInsertApi.Add(BacksOnInsertApiType.ProfitApp, new BacksOnInsertApiItem(BacksOnInsertApiType.ProfitApp, true));

                // First call passes an empty GUID and, as the log below says, acts as a status
                // check; an error here stops Generate before host.Back is called.
                Errors errors = host.Server.SetDocumentRefundFinish(backsDocumentManager.Ptr, (int)host.User.Point.Sector.Unit.Ptr, host.User.Point.Sector.Unit.Lang, System.Guid.Empty);

                Logger.Log.Debug("Invoking document status check via host.Server.SetDocumentRefundFinish, Ptr = " + backsDocumentManager.Ptr);

                if (errors != null)
                {
                    Logger.Log.Debug("host.Server.SetDocumentRefundFinish [Error] status check failed ==> " + errors.Message);

                    Message.Show(
                        owner,
                        UI.Strings.List[2],
                        "Greška prilikom obrade povrata na Backoffice-u",
                        errors.Message);

                    return;
                }
                //////// ============================================================================= STARTLIFE OPERATIONS PROCESSOR //    
                errors = host.Back(_backs, backsOn, backsOnInsertApi);

                if (errors == null)
                {
                    // Prints the slips that the StartLife entries of the collection hold after
                    // host.Back.
                    BacksOnInsertApiPrints.SlipPrints(backsOnInsertApi.GetStringCollection(BacksOnInsertApiType.StartLifeSlip), fiscal);

                    ReceiptsStatistics statistics = new ReceiptsStatistics();
                    statistics.PK_GUID_RECEIPT = _backs.GuidReceiptBacksNew;
                    // Reads the first item, so the collection must hold at least one back here.
                    statistics.LoyaltyCard = _backs[0].LoyaltyCard;
                    statistics.ReceiptCreated = backsOn;
                    // Derived from the IKOF and the closing date of the original bill.
                    statistics.CorrectiveReceipt = CorrectiveReceipt.GetCorrectiveReceipt(_backs.IKOF, _backs.Datum_ZatvaranjaRacuna);
                    //// -------------------- NEW 
                    statistics.PartnerInfoOnDocument = refundDocumentBillEmbassiesHelper.PartnerInfo;
                    statistics.ReceiptFiscalParameter = refundDocumentBillEmbassiesHelper.FiscalParameter;

                    // A fiscal receipt failure stops the refund before the server confirmation;
                    // online printer faults surface through OnLineFiscalsErrorCheck on statistics.
                    errors = VoidReceiptOnBacks(statistics, _backs, new ReceiptOnBacksVoided(), owner);

                    if (errors != null)
                    {
                        // A failed fiscal receipt ends Generate before buyer-id fiscalization and
                        // the server finish call.
                        Logger.Log.Debug("BacksManagerDocumentBill.Generate() VoidReceiptOnBacks [Error] ==> " + errors.Message);

                        Message.Show(
                            owner,
                            UI.Strings.List[2],
                            "Greška prilikom obrade povrata sa Backoffice-a",
                            errors.Message);

                        return;
                    }

                    // Online fiscal faults are only shown; unlike the error above they do not stop
                    // the refund.
                    OnLineFiscalsErrorCheck fiscalsErrorCheck = new OnLineFiscalsErrorCheck(statistics);

                    if (fiscalsErrorCheck.HasError)
                    {
                        Logger.Log.Debug("BacksManagerDocumentBill.Generate() >> host.Back [Error] ==> " + fiscalsErrorCheck.GetError.Message);

                        Message.Show(
                            owner,
                            UI.Strings.List[2],
                            "Greška prilikom obrade povrata sa Backoffice-a",
                            fiscalsErrorCheck.GetError.Message);
                    }

                    // -------------------- END

                    errors = fiscalizationBuyerIdHelper.Execute(fiscal, _backs);

                    Logger.Log.Debug("BacksManagerDocumentBill.Generate() fiscalizationBuyerIdHelper.Execute()");

                    bool shallProceedIfEndFisc = true;

                    if (errors != null)
                    {
                        // With -201 the alert gets an extra prefix and shallProceedIfEndFisc is
                        // false; any other error shows only its message and the refund goes on.
                        if (errors.Ptr == -201)
                        {
                            shallProceedIfEndFisc = false;
                        }

                        MessageAlert.Show(
                          owner,
                          (shallProceedIfEndFisc == false ? "Greška prilikom fiskalizacije povrata sa Backoffice-a:\n\n" : string.Empty) +
                          errors.Message);

                        Logger.Log.Debug("BacksManagerDocumentBill.Generate() fiscalizationBuyerIdHelper.Execute()  [Error] ==> " + errors.Message);
                    }

                    if (shallProceedIfEndFisc)
                    {
                        // Failure here is only logged and does not stop the finish call below.
                        errors = host.InsertRacunZaglavljePodatak(_backs.Ptr, InsertRacunZaglavljePodatakType.DocumentGuidOnImportBacks, _backs.GuidDocumentReference.ToString());

                        if (errors != null)
                        {
                            Logger.Log.Debug(string.Format("BacksManagerDocumentBill.Generate() host.InsertRacunZaglavljePodatak [Error] ==> backs.Ptr: {0}, backs.GuidDocumentReference: {1}, error: {2}", _backs.Ptr, _backs.GuidDocumentReference, errors.Message));
                        }

                        // Second call, now with the new refund receipt GUID, reports completion;
                        // an error is shown and the card credits are skipped.
                        errors = host.Server.SetDocumentRefundFinish(backsDocumentManager.Ptr, (int)host.User.Point.Sector.Unit.Ptr, host.User.Point.Sector.Unit.Lang, _backs.GuidReceiptBacksNew);

                        Logger.Log.Debug(string.Format("BacksManagerDocumentBill.Generate() host.Server.SetDocumentRefundFinish, Ptr = {0}, GuidRefund: {1}", backsDocumentManager.Ptr, _backs.GuidReceiptBacksNew));

                        if (errors != null)
                        {
                            Logger.Log.Debug("BacksManagerDocumentBill.Generate() host.Server.SetDocumentRefundFinish [Error] ==> " + errors.Message);

                            Message.Show(
                                owner,
                                UI.Strings.List[2],
                                "Greška prilikom obrade povrata na Backoffice-u",
                                errors.Message);

                            return;
                        }

                        //// -------------------------------------------------------------------------------  CARD POINTS: ASSIGN

                        foreach (PaymentInfo paymentInfo in _backs.BacksDocumentPayments)
                        {
                            // Only payments tied to an internal card (CardsId above zero) are
                            // credited back.
                            if (paymentInfo.CardsId > 0)
                            {
                                Card card = new Card();
                                StringCollection printerTags = null;
                                // Cleared before Get; the lines that follow read the card from
                                // host.Carder.Card, not from the local card object.
                                host.Carder.Card = null;

                                Wait wait = Wait.Show(UI.Strings.List[178]);
                                string carderErrors = host.Carder.Get(System.Guid.Empty, paymentInfo.CardsNumber, true, true, card);
                                Logger.Log.Debug(string.Format("BacksManagerDocumentBill.Generate() host.Carder.Get ==> CardsNumber: {0}", paymentInfo.CardsNumber));

                                if (carderErrors == null)
                                {
                                    Logger.Log.Debug(string.Format("BacksManagerDocumentBill.Generate() host.Carder.Insert ==> ptr: {0}, total: {1}", host.Carder.Card.Ptr, paymentInfo.Payment.Total));
                                    // Credits the payment total back onto the card that was read.
                                    carderErrors = host.Carder.Insert(host.Carder.Card, paymentInfo.Payment.Total, 3515);

                                    if (carderErrors == null)
                                    {
                                        Logger.Log.Debug("BacksManagerDocumentBill.Generate() printing a slip-receipt regarding money-refund");

                                        // The balances on the slip are the card's values from
                                        // before the credit plus the refunded total.
                                        Card cardRefund = host.Carder.Card;

                                        bool isAuthorized = false;

                                        // Worked out from the card's turnover and pool table
                                        // before the slip is built.
                                        decimal off = CardOff(cardRefund);


                                        // Balance lines are printed only when the user holds
                                        // RightCardsBuffer with a true value; otherwise the slip
                                        // shows just turnover, discount and refund.
                                        if (host.User.Rights.Contains(UI.Forms.Rights.RightCardsBuffer) && (bool)host.User.Rights[UI.Forms.Rights.RightCardsBuffer])
                                        {
                                            isAuthorized = true;
                                        }

                                        // The order matters: index 6 is the empty line added
                                        // below, which the second copy overwrites.
                                        printerTags = new StringCollection();
                                        printerTags.Add(host.User.Point.Sector.Unit.Name);
                                        printerTags.Add(host.User.Point.Sector.Name);
                                        printerTags.Add(host.User.Point.Name);
                                        printerTags.Add(UI.Strings.List[185]);

                                        printerTags.Add(UI.Strings.List[159].ToUpper());
                                        printerTags.Add(UI.Strings.List[308]);

                                        printerTags.Add(string.Empty);

                                        if (cardRefund.Owner != null)
                                        {
                                            printerTags.Add(cardRefund.Owner.Name);
                                        }

                                        printerTags.Add(cardRefund.User.Name);

                                        printerTags.Add(string.Empty);

                                        printerTags.Add(UI.Strings.List[185]);

                                        if (cardRefund.Expired > System.DateTime.MinValue)
                                        {
                                            // "{0,-16}{1,14}" left-aligns the label in 16
                                            // characters and right-aligns the value in 14, giving
                                            // a 30-character slip line; a label of 6 characters
                                            // gets 10 spaces after it, and "31.12.2025" gets 4
                                            // spaces before it.
                                            printerTags.Add(string.Format("{0,-16}{1,14}", UI.Strings.List[304], cardRefund.Expired.ToString("dd.MM.yyyy")));
                                        }

                                        printerTags.Add(string.Format("{0,-16}{1,14}", UI.Strings.List[326], UI.Strings.List[cardRefund.IsPaymentCard == true ? 6 : 7]));

                                        if (isAuthorized)
                                        {
                                            if (cardRefund.CreditTypeId == 3671)
                                            {
                                                // For this credit type four amounts are printed;
                                                // with available 100, personal 40 and refund 25, the
                                                // lines show 60, 65, 125 and card amount plus 25.
                                                printerTags.Add(string.Format("{0,-16}{1,14}", UI.Strings.List[556], (cardRefund.AvailableAmount - cardRefund.AvailablePersonalAmount).ToString("N2", Formats.Digits.LocalFull)));
                                                printerTags.Add(string.Format("{0,-16}{1,14}", UI.Strings.List[557], (cardRefund.AvailablePersonalAmount + paymentInfo.Payment.Total).ToString("N2", Formats.Digits.LocalFull)));
                                                printerTags.Add(string.Format("{0,-16}{1,14}", UI.Strings.List[558], (cardRefund.AvailableAmount + paymentInfo.Payment.Total).ToString("N2", Formats.Digits.LocalFull)));
                                                printerTags.Add(string.Format("{0,-16}{1,14}", UI.Strings.List[323], (cardRefund.Amount + paymentInfo.Payment.Total).ToString("N2", Formats.Digits.LocalFull)));
                                            }
                                            else
                                            {
                                                printerTags.Add(string.Format("{0,-16}{1,14}", UI.Strings.List[321], (cardRefund.AvailableAmount + paymentInfo.Payment.Total).ToString("N2", Formats.Digits.LocalFull)));
                                                printerTags.Add(string.Format("{0,-16}{1,14}", UI.Strings.List[323], (cardRefund.Amount + paymentInfo.Payment.Total).ToString("N2", Formats.Digits.LocalFull)));
                                            }
                                        }

                                        printerTags.Add(string.Format("{0,-16}{1,14}", UI.Strings.List[306], cardRefund.Turnover.ToString("N2", Formats.Digits.LocalFull)));
                                        printerTags.Add(string.Format("{0,-16}{1,14}", UI.Strings.List[307], off.ToString("N2", Formats.Digits.LocalFull)));

                                        printerTags.Add(UI.Strings.List[185]);

                                        printerTags.Add(string.Format("{0,-16}{1,14}", UI.Strings.List[309], paymentInfo.Payment.Total.ToString("N2", Formats.Digits.LocalFull)));

                                        printerTags.Add(UI.Strings.List[185]);

                                        printerTags.Add(UI.Strings.List[983]);

                                        printerTags.Add(string.Empty);

                                        printerTags.Add(host.User.Point.Name);
                                        printerTags.Add(host.User.Name);

                                        printerTags.Add(UI.Strings.List[185]);

                                        // A second copy is printed only if the first one printed;
                                        // index 6 gets a different heading line and the last line
                                        // is blanked before three more lines are added.
                                        if (this.Print(printerTags, owner))
                                        {
                                            printerTags[6] = UI.Strings.List[312];
                                            printerTags[printerTags.Count - 1] = string.Empty;

                                            printerTags.Add(UI.Strings.List[186]);
                                            printerTags.Add(UI.Strings.List[283]);
                                            printerTags.Add(UI.Strings.List[185]);

                                            this.Print(printerTags, owner);
                                        }


                                        cardRefund = null;
                                        printerTags = null;
                                    }
                                    else
                                    {
                                        // A non-null printerTags signals failure to the block
                                        // below; success leaves it null.
                                        printerTags = new StringCollection();
                                        Logger.Log.Debug(string.Format("BacksManagerDocumentBill.Generate() host.Carder.Insert ==> ERROR: {0}", carderErrors));
                                    }

                                    // Closes the wait box on both credit outcomes; the
                                    // read-failure branch below closes it too.
                                    wait.Close();
                                }
                                else
                                {
                                    wait.Close();
                                    Logger.Log.Debug(string.Format("BacksManagerDocumentBill.Generate() host.Carder.Get ==> ERROR: {0}", carderErrors));
                                    // Marks the read failure so the error slip below is printed.
                                    printerTags = new StringCollection();
                                }

                                // Runs only when the card could not be read or credited.
                                if (printerTags != null)
                                {
                                    Message.Show(
                                      owner,
                                      UI.Strings.List[0],
                                      UI.Strings.List[293],
                                      "Uplata sredstava na karticu nije izvršena!");

                                    // The error slip shows the card number, the amount and the
                                    // owner name from the payment record rather than from the
                                    // card.
                                    printerTags.Add(host.User.Point.Sector.Unit.Name);
                                    printerTags.Add(host.User.Point.Sector.Name);
                                    printerTags.Add(host.User.Point.Name);
                                    printerTags.Add(UI.Strings.List[185]);

                                    printerTags.Add("GRESKA PRILIKOM UPLATE SREDSTAVA");
                                    printerTags.Add(string.Format("NA INTERNU KARTICU:{0}", paymentInfo.CardsNumber));
                                    printerTags.Add(string.Empty);
                                    printerTags.Add(string.Format("IZNOS:{0}", paymentInfo.Payment.Total.ToString("N2", Formats.Digits.LocalFull)));
                                    printerTags.Add(string.Empty);
                                    printerTags.Add(string.Format("VLASNIK:{0}", paymentInfo.CardsName));
                                    printerTags.Add(string.Empty);
                                    printerTags.Add(UI.Strings.List[308]);
                                    printerTags.Add(string.Empty);

                                    this.Print(printerTags, owner);
                                }

                                // Cleared after each card so the next payment starts with no card
                                // loaded.
                                host.Carder.Card = null;
                            }
                        }

                        Logger.Log.Debug("BacksManagerDocumentBill.Generate()  host.Server.SetDocumentRefundFinish [OK]");

                        // Shown whenever the finish call succeeded, even if some card credits
                        // failed and printed error slips instead.
                        MessageAlert.Show(
                            owner,
                            "Povrat sa Backoffice-a uspešno završen",
                            SystemColors.Control,
                            SystemColors.Control,
                            Color.FromArgb(195, 194, 184),
                            Color.FromArgb(255, 255, 192));

                    }

                    // Leaves after the fiscal and server steps; when -201 stopped them, the
                    // earlier alert is the only feedback.
                    return;

                }
                else
                {
                    // host.Back failed: the error is shown and nothing further runs.
                    Logger.Log.Debug("BacksManagerDocumentBill.Generate() >> host.Back [Error] ==> " + errors.Message);

                    Message.Show(
                        owner,
                        UI.Strings.List[2],
                        "Greška prilikom obrade povrata sa Backoffice-a",
                        errors.Message);
                }
            }
        }

        /// <summary>
        /// Returns the Off of the first pool entry whose Pool does not exceed the card's turnover,
        /// scanning in array order, or 0 when none qualifies. For example, turnover 500 with pools
        /// 1000, 300 and 100 skips 1000 and returns the Off paired with 300.
        /// </summary>
        private decimal CardOff(Card card)
        {
            decimal off = 0;
            // All 96 integer bits set with scale 0 is decimal.MaxValue, so any pool value passes
            // the submit check on the first comparison.
            decimal submit = new decimal(-1, -1, -1, false, 0);

            for (int item = 0; item < card.PoolOffs.Length; item++)
            {
                decimal pool = card.PoolOffs[item].Pool;

                if (card.Turnover >= pool && submit > pool)
                {
                    submit = pool;
                    off = card.PoolOffs[item].Off;

                    return off;
                }
            }

            return off;
        }

        /// <summary>
        /// Prints a non-fiscal slip; on failure it asks the user whether to retry and, for each
        /// yes, closes any open document through Skip and prints again. Returns true only if some
        /// attempt succeeded, so a refused retry gives false.
        /// </summary>
        internal bool Print(StringCollection tags, System.Windows.Forms.IWin32Window owner)
        {
            ReceiptsStatistics statistics = new ReceiptsStatistics();
            // The statistics object is shared by all attempts of this call.
            Errors errors = fiscal.PrintNonFiscalReceipt(statistics, tags);

            if (errors != null)
            {
                while (errors != null && Permit.Show(owner, UI.Strings.List[310], UI.Strings.List[311]))
                {
                    Skip();
                    errors = fiscal.PrintNonFiscalReceipt(statistics, tags);
                }
            }

            return errors == null;
        }
        /// <summary>
        /// Reads the transaction state and then closes an open non-fiscal document, so the next
        /// print does not start inside one.
        /// </summary>
        private void Skip()
        {
            FiscalTransactionState transactionState = new FiscalTransactionState();
            fiscal.GetFiscalTransactionState(transactionState);

            if (fiscal.HasDocument)
                fiscal.CloseNonFiscalReceipt();
        }

        /// <summary>
        /// Registers one refund line on the fiscal receipt, retrying through Loop while the device
        /// is recoverable. Returns false on code 333 or when the user gives up.
        /// </summary>
        internal bool AddReceiptItem(Back record, IReceiptOnBacks receiptOnBacks, System.Windows.Forms.IWin32Window owner)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Adding fiscal receipt item (Ptr = {0}, Name = {1}, Count = {2}).", record.Ptr, record.Name, record.Count);
            }

            Errors errors;
            // True when the pre-state read of the current pass succeeded, so that pass can compare
            // against preChecks.
            bool pre = false;

            do
            {
                FiscalTransactionState preChecks = new FiscalTransactionState();

                FiscalTransactionState postChecks = new FiscalTransactionState();

                Errors stateErrors;

                // With StatusOnRecord the record count and amount are read before registering, so
                // a failed call can be checked against them afterwards.
                if (fiscal.StatusOnRecord)
                {
                    pre = false;
                    stateErrors = fiscal.GetFiscalTransactionState(preChecks);

                    if (stateErrors == null)
                        pre = true;
                }

                errors = receiptOnBacks.RegisterReceiptItem(record, fiscal);

                if (errors == null)
                    return true;

                if (fiscal.StatusOnRecord)
                {
                    if (pre)
                    {
                        stateErrors = fiscal.GetFiscalTransactionState(postChecks);

                        // If the device's record count or amount changed despite the error, the
                        // item is treated as registered and not sent again.
                        if (stateErrors == null)
                            if (preChecks.Records != postChecks.Records || preChecks.Amount != postChecks.Amount)
                                return true;
                    }
                }

                // Code 333 fails at once, with no retry prompt.
                if (errors.Ptr == 333)
                    return false;
            }
            while (Loop(errors.Ptr, owner));

            return false;
        }
        /// <summary>
        /// Closes the fiscal receipt, retrying through Loop. Codes 333, 348 and 349 stop at once
        /// and are stored in statistics.Tag for the caller.
        /// </summary>
        internal bool ReceiptClose(ReceiptsStatistics statistics, System.Windows.Forms.IWin32Window owner)
        {
            Logger.Log.Debug("Closing fiscal receipt.");

            Errors errors = null;

            do
            {
                errors = fiscal.CloseFiscalReceipt(statistics);

                if (errors == null)
                    return true;

                if (errors.Ptr == 333 || errors.Ptr == 348 || errors.Ptr == 349)
                {
                    statistics.Tag = errors.Ptr;
                    return false;
                }
            }
            while (Loop(errors.Ptr, owner));

            return false;
        }

        /// <summary>
        /// Registers one payment on the open fiscal receipt, with a text line naming the POS and
        /// receipt number. For example, PosNumber 4, Receipt 120 and index 1 give "4-119". Codes
        /// 322 and 333 fail at once; other errors go through Loop.
        /// </summary>
        internal bool ReceiptFault(decimal limit, int indexReceiptEnumeration, Payment payment, System.Windows.Forms.IWin32Window owner)
        {
            Errors errors = null;

            do
            {
                fiscal.AdditionalInfoNonFiscalTextList = new string[] { host.PosNumber.ToString(System.Globalization.CultureInfo.InvariantCulture) + "-" + (host.User.Point.Receipt - indexReceiptEnumeration).ToString(System.Globalization.CultureInfo.InvariantCulture), "", "", "" };
                errors = fiscal.RegisterPayment(payment, limit);
                // Cleared right after each attempt so the extra text is not carried over to later
                // fiscal calls.
                fiscal.AdditionalInfoNonFiscalTextList = null;

                if (errors == null)
                    return true;

                if (errors.Ptr == 322)
                    return false;

                if (errors.Ptr == 333)
                    return false;

            }
            while (Loop(errors.Ptr, owner));

            return false;
        }

        /// <summary>
        /// Prints the refund as a fiscal receipt only when NoVoidItemOnFiscal is set and there is
        /// at least one back; otherwise it returns null and Generate goes on. A failure while
        /// adding or closing runs OnSkip and returns Errors(31) if the receipt was unwound, or
        /// Errors(32) if not.
        /// </summary>
        private Errors VoidReceiptOnBacks(ReceiptsStatistics statistics, BackCollection backs, IReceiptOnBacks receiptOnBacks, System.Windows.Forms.IWin32Window owner)
        {
            if (!fiscal.NoVoidItemOnFiscal)
                return null;

            if (backs == null)
                return null;

            if (backs.Count == 0)
                return null;

            // When opening fails, no items are added, but the payment and close steps below still
            // run.
            Errors errors = receiptOnBacks.OpenReceiptOnFiscal(statistics, fiscal, host);

            if (errors == null)
            {
                foreach (Back record in backs)
                {
                    if (!this.AddReceiptItem(record, receiptOnBacks, owner))
                    {
                        Logger.Log.Error("Adding receipt item failure has been detected. Trying to skip fiscal receipt and returning corresponding error.");

                        if (this.OnSkip())
                        {
                            return new Errors(31);
                        }
                        else
                        {
                            return new Errors(32);
                        }
                    }
                }
            }

            // With FlagPaidFault each document payment is registered; with no payments, one cash
            // payment of the full total goes to the sector's cash register.
            if (fiscal.FlagPaidFault)
            {
                if (backs.BacksDocumentPayments != null && backs.BacksDocumentPayments.Count > 0)
                {
                    foreach (PaymentInfo paymentInfo in backs.BacksDocumentPayments)
                    {
                        this.ReceiptFault(paymentInfo.Payment.Total, receiptOnBacks.ReceiptEnumeratorIndex, paymentInfo.Payment, owner);
                    }
                }
                else
                {
                    this.ReceiptFault(backs.Total, receiptOnBacks.ReceiptEnumeratorIndex, new Payment(host.User.Point.Sector.Cashs.Id, backs.Total, PaymentType.Cash), owner);
                }
            }

            // Closing is the last fiscal step; null is returned only when it succeeds.
            if (!this.ReceiptClose(statistics, owner))
            {
                Logger.Log.Error("Closing fiscal receipt error has been detected on fiscal printer. Handling error.");

                if (this.OnSkip())
                {
                    return new Errors(31);
                }
                else
                {
                    return new Errors(32);
                }
            }

            return null;
        }

        /// <summary>
        /// Tries to leave the printer with no open transaction. A non-fiscal document is closed,
        /// and a receipt that already has an amount and tender is left alone (false). With
        /// FlagCancel the receipt is cancelled; otherwise its items are deleted one by one. With no
        /// transaction open it returns true.
        /// </summary>
        internal bool OnSkip()
        {
            Errors errors = null;

            FiscalTransactionState transactionState = new FiscalTransactionState();
            fiscal.GetFiscalTransactionState(transactionState);

            if (errors == null)
            {
                if (transactionState.Open)
                {
                    if (fiscal.HasDocument)
                        return (errors = fiscal.CloseNonFiscalReceipt()) == null;

                    if (transactionState.Amount > 0 && transactionState.Tender > 0)
                        return false;

                    if (fiscal.FlagCancel)
                    {
                        errors = fiscal.Cancel();

                        if (errors == null)
                        {
                            TradeItemsStatistics t = new TradeItemsStatistics();
                            fiscal.GetTradeItemsStatistics(t);
                        }

                        return errors == null;
                    }

                    // Deletes until the device refuses; code 31 is the expected end of the list,
                    // and any other code gives false.
                    do
                    {
                        errors = fiscal.DeleteReceiptItem(true);
                    }
                    while (errors == null);

                    if (errors.Ptr != 31)
                        return false;

                    if ((errors = fiscal.GetFiscalTransactionState(transactionState)) != null)
                        return false;

                    // Any amount left after deleting means the receipt cannot be closed empty.
                    if (transactionState.Amount > 0)
                        return false;

                    // With nothing left on the receipt, a cash payment of the total and a close
                    // end the transaction.
                    fiscal.RegisterCashPaymentTotal();

                    ReceiptsStatistics statistics = new ReceiptsStatistics();



                    return (errors = fiscal.CloseFiscalReceipt(statistics)) == null;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Decides whether the caller retries. Without FlagDetect it never retries. Otherwise it
        /// shows the error for ptr; declining and then confirming the second prompt runs receipt
        /// recovery and stops. Any other answer checks device status and serial: success retries,
        /// and a new error is shown on the next pass.
        /// </summary>
        private bool Loop(int ptr, System.Windows.Forms.IWin32Window owner)
        {
            if (!fiscal.FlagDetect)
                return false;

            while (true)
            {
                // Both prompts are needed to stop: declining the first one alone only leads to
                // another status check.
                if (!Permit.Show(owner, UI.Strings.List[ptr], UI.Strings.List[84]) && Permit.Show(owner, UI.Strings.List[820], UI.Strings.List[821]))
                {
                    Host.ReceiptRecover(
                        host.User.Point.Receipt,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        0m,
                        27,
                        host.ConnectionString,
                        -1);

                    return false;
                }

                // ----
                Errors errors = fiscal.Status();

                if (errors == null)
                {
                    if ((errors = this.Detect()) == null)
                        return true;
                }

                // Next pass prompts with the error from the status or serial check instead of the
                // original one.
                ptr = errors.Ptr;
            }
        }

        /// <summary>
        /// Returns null when FlagDetect is off or the device serial matches the "fp.serial"
        /// setting, Errors(29) on a mismatch, or the device's own error if reading fails.
        /// </summary>
        private Errors Detect()
        {
            Errors errors = null;

            if (fiscal.FlagDetect)
            {
                Detects detects = new Detects();

                if ((errors = fiscal.Detects(detects)) == null)
                {
                    if (!detects.Serial.Equals(Setup.Get("fp.serial", "xxxxx")))
                        return new Errors(29);
                    else
                        return null;
                }
            }

            return errors;
        }


        /// <summary>
        /// Entry point of IBacksGenerator; all the work happens in Generate.
        /// </summary>
        public void Execute(System.Windows.Forms.IWin32Window owner)
        {
            this.Generate(owner);
        }
    }
}
