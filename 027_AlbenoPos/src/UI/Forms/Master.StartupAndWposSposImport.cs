namespace Albeno.Pos.UI.Forms
{
    using Albeno.Displays.Ocd.Client;
    using Albeno.Pos.Configuration;
    using Albeno.Pos.Devices;
    using Albeno.Pos.Devices.Scales;
    using Albeno.Pos.Devices.ThermalPrinter;
    using Albeno.Pos.Discounts;
    using Albeno.Pos.Formats;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI.Controls;
    using Albeno.Pos.UI.Graphics;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Web.Services;
    using System.Windows.Forms;
    using System.Net;
    using ESIR_API.Hosts;
    using Albeno.Pos.Kpos2;
    using Albeno.Ixnenor.Cs300.Core;
    using System.Media;
    using PririDex.Configuration;
    using Port = Albeno.Pos.Devices.Serials.Port;
    using static Albeno.Pos.Search;

    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
#if DUPLICATE // Fiscal is built from Master.GiftCardAndSelfScanButtons.cs
        /// <summary>
        /// Fiscal.
        /// </summary>
        public IFiscal Fiscal { get { return fiscal; } }
#endif

        /// <summary>
        /// Start.
        /// </summary>
        public bool Start()
        {
            Errors errors = new Errors(19);
            try
            {
                #region KONFIGURACIJA

                company = new CompanyData();
                errors = host.GetCompanyData(posConfiguration.PosNumber, company);
                if (errors != null)
                {
                    Message.Show(this, Strings.List[0], Strings.List[18], errors.Message);
                    return false;
                }

                // The language tables are initialized from the company's language, so company data
                // must be loaded first.
                Strings.Initialize(company.LanguageId);
                Albeno.Pos.Formats.Digits.Initialize(company.LanguageId);
                BoardLetter.Initialize(company.LanguageId);

                if (posConfiguration.InternalCards != null)
                {
                    receiptsMaster.WebServiceStatusChecker(posConfiguration, company, posConfiguration.InternalCards.ServerUrl);
                }

                receiptsMaster.DisplayIsSCO(SCO.Configuration.JE_SCO);

                receiptsMaster.PassConnectionString(host.ConnectionString);

                errors = host.GetStaticItems();
                if (errors != null)
                {
                    Message.Show(this, Strings.List[0], Strings.List[18], errors.Message);
                    return false;
                }

                receiptsMaster.OnReceiptsInitFinished(new ClockSubjectFactory().Create(host));

                // The arrow-button receipt list is wired only outside SCO and only when layout
                // value 1 is configured. It reads static items, so it must follow GetStaticItems.
                if (SCO.Configuration.JE_SCO == false && host.StaticItems.GetInteger(StaticItemType.ModelButtonReceiptListLayout) == 1)
                {
                    receiptsMaster.ArrowUpClicked += new EventHandler(receiptsMaster_ArrowUpClicked);
                    receiptsMaster.ArrowDownClicked += new EventHandler(receiptsMaster_ArrowDownClicked);
                    receiptsMaster.InitializeConfiguration(true);
                }

                // Touch must be set before the idle manager is created from it.
                Touch = (posConfiguration.Mode == PosModeType.TouchScreen);

                IIdleManager idleManager = IdleManagerFactory.Create(host, Touch);
                IdleManagerContext.Initialize(idleManager);
                IdleManagerContext.Current.IdleTimeout += IdleManager_IdleTimeout;

                // Setup must be initialized before the version value is written below.
                Setup.Initialize(host.ConnectionString);
                string verzija = string.Empty;
                try
                {
                    // Keeps the first three parts of a four-part version; for example
                    // "3.12.5.1807" becomes "3.12.5". Any other shape stores an empty string. A
                    // failure here is ignored and start-up continues.
                    string[] verzijaSplit = Application.ProductVersion.Split('.');

                    if(verzijaSplit.Length == 4)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            verzija += verzijaSplit[i]+ ((i != 2)?".": string.Empty);
                        }
                    }
                    Setup.SetValueCustom("pos.version", verzija.Trim(), 1);
                }
                catch
                {
                    verzija = string.Empty;
                }

                if (posConfiguration.InternalCards != null)
                {
                    host.Carder = new Carder(posConfiguration.InternalCards.ServerUrl);
                    host.Carder.ValidMinutes = posConfiguration.InternalCards.ValidMinutes;
                    host.Carder.Alter = posConfiguration.InternalCards.UseAlterTrack;
                }

                if (posConfiguration.CheckoutScale != null)
                {
                    var config = new Albeno.Ixnenor.Cs300.Core.Configuration();
                    // The configured port number becomes a port name; for example 3 gives "COM3".
                    config.SerialPortName = "COM" + posConfiguration.CheckoutScale.Port;
                    config.CommunicationTimeout = 2000;
                    this.checkoutScale = Albeno.Ixnenor.Cs300.Core.BizerbaCs300.Create(config);
                }

                if (posConfiguration.Eft != null)
                {
                    IPosTerminalConfiguration configuration = new PosTerminalConfiguration();
                    configuration.Name = posConfiguration.Eft.Name;
                    configuration.Port = posConfiguration.Eft.Port;
                    configuration.InstallmentsCapability = posConfiguration.Eft.InstallmentsCapability;
                    configuration.LoginRepeat = posConfiguration.Eft.LoginRepeat;
                    configuration.TransactionTimeout = posConfiguration.Eft.TransactionTimeout;
                    configuration.CashierId = "2";
                    configuration.CashierPassword = "12345";
                    configuration.PrintToPrinter = posConfiguration.Eft.PrintFlag;
                    configuration.LanCommunication = posConfiguration.Eft.LanCommunication;

                    posTerminal = new DefaultPosTerminalFactory().Create(configuration, host);

                    IPosTerminalConnectionOffLine posTerminalConnectionOffLine = new PosTerminalConnectionOffLineFactory().Create(configuration, posTerminal);
                    Errors errorsPosTerminalConnectionOffLine=  posTerminalConnectionOffLine.Connect();
                    if (errorsPosTerminalConnectionOffLine != null)
                    {
                        MessageAlert.Show(this, errorsPosTerminalConnectionOffLine.Message);
                        // A terminal that cannot connect is dropped. Start-up continues, and later
                        // payment code receives a null terminal.
                        posTerminal = null;
                    }
                }

                this.buttonLayoutHelper = new ButtonLayoutHelperFactory().Create(host);
                this.buttonLayoutHelper.ButtonLayoutHelperInitialize();

                if (this.posConfiguration.ReaderPrimary != null)
                {
                    this.readerPrimary = new Reader();
                }
                if (this.readerPrimary != null)
                {
                    this.readerPrimary.ReadBuffer += new Reader.ReaderEventHandler(this.Reader_ReadBuffer);
                }
                // Each device start returns null on success. A non-null result stays in errors and
                // skips every later step, including the fiscal start, so start-up falls through to
                // the shared shutdown and reports that error. A reader with no configuration
                // short-circuits the check and start-up continues.
                if (this.readerPrimary == null || (errors = this.readerPrimary.Start(new Port((uint)this.posConfiguration.ReaderPrimary.Port, (uint)this.posConfiguration.ReaderPrimary.BaudRate))) == null)
                {
                    if (this.posConfiguration.ReaderSecondary != null)
                    {
                        this.readerSecondary = new Reader();
                    }
                    if (this.readerSecondary != null)
                    {
                        this.readerSecondary.ReadBuffer += new Reader.ReaderEventHandler(this.Reader_ReadBuffer);
                    }
                    if (this.readerSecondary == null || (errors = this.readerSecondary.Start(new Port((uint)this.posConfiguration.ReaderSecondary.Port, (uint)this.posConfiguration.ReaderSecondary.BaudRate))) == null)
                    {
                        if (this.posConfiguration.ReaderQR != null)
                        {
                            this.readerQR = new ReaderQR();
                        }
                        if (this.readerQR != null)
                        {
                            this.readerQR.ReadBuffer += new ReaderQR.ReaderEventHandler(this.Reader_ReadBufferQR);
                        }
                        if (this.readerQR == null || (errors = this.readerQR.Start(new Port((uint)this.posConfiguration.ReaderQR.Port, (uint)this.posConfiguration.ReaderQR.BaudRate), new byte[] { 13 })) == null)
                        {
                            if (this.posConfiguration.Scale != null)
                            {
                                this.scale = Albeno.Pos.Devices.Scales.Scale.Get(this.posConfiguration.Scale);
                            }
                            if (this.scale != null)
                            {
                                this.scale.Start();
                            }
                            // Weight multiplication is enabled only when a scale exists. In that
                            // case, digit entry is owned by the prompt.
                            this.promptMaster.WeightMultiply = (this.scale != null);
                            if (this.promptMaster.WeightMultiply)
                            {
                                this.digitsMaster.Owner = this.promptMaster;
                            }
                            if (this.posConfiguration.Server == null || (host.Server = Servers.Get(this.posConfiguration.Server, host)) != null)
                            {
                                var epSignalAgentManager = new EpSignalAgentManager();
                                var errorsAgentManager = epSignalAgentManager.CheckConfiguration(this.posConfiguration.Server);
                                if (errorsAgentManager != null)
                                {
                                    Message.Show(this, Strings.List[0], $"GREŠKA PODEŠAVANJA{Environment.NewLine}Za nastavak rada, kontaktirajte Vašeg administratora.", errorsAgentManager.Message);
                                    // Returning from inside the try skips the shared shutdown
                                    // after the catch blocks. Readers, scale and payment terminal
                                    // started above then stay running. Only a fall-through or a
                                    // caught exception reaches that shutdown.
                                    return false;
                                }

                                if (this.posConfiguration.Server != null)
                                {
                                    agentIp = this.posConfiguration.Server.AgentIp;
                                    if (string.IsNullOrEmpty(agentIp))
                                    {
                                        // Without a configured agent IP, the first address
                                        // resolved for this machine's host name is used. Which
                                        // address comes first depends on name resolution.
                                        agentIp = Dns.GetHostAddresses(Dns.GetHostName())[0].ToString();
                                    }
                                }

                                // Only one of these hosts is set up, in the order Kpos, Wpos,
                                // Spos. Any failure while creating it is swallowed, and the host
                                // property stays unset.
                                if (this.posConfiguration.Kpos != null)
                                {
                                    try
                                    {
                                        host.Kpos2 = new Albeno.Pos.Kpos2.Host(host.Server.Ptr, this.posConfiguration.Kpos.DepartmentCode);
                                        int off = posConfiguration.Kpos.DiscountPercent;
                                        // Values outside 10 to 99, such as 5 or 100, leave Off
                                        // unchanged.
                                        if (off >= 10 && off <= 99)
                                        {
                                            host.Kpos2.Off = off;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                else if (this.posConfiguration.Wpos != null)
                                {
                                    try
                                    {
                                        var wpos = new Albeno.Pos.Wpos(this.posConfiguration.Wpos.Hostname);
                                        wpos.Sector = this.posConfiguration.Wpos.DepartmentCode;
                                        wpos.AllowCoupons = this.posConfiguration.Wpos.AllowCoupons;
                                        host.Wpos = wpos;
                                    }
                                    catch
                                    {
                                    }
                                }
                                else if (this.posConfiguration.Spos != null)
                                {
                                    try
                                    {
                                        var spos = new Hosts.Spos(this.posConfiguration.Spos.Hostname);
                                        spos.Sector = this.posConfiguration.Spos.DepartmentCode;
                                        host.Spos = spos;
                                    }
                                    catch
                                    {
                                    }
                                }

                                Port port = null;

                                var fiscalOnLineFactory = new OnLineFiscalizeFactory(company.TaxRates);

                                var printerErrorFlagCheck = PrinterErrorFlagCheckFactory.Create(this.posConfiguration.Printer.Name, host.ConnectionString);
                                PosPrinterType posPrinterType = (new PosPrinterTypeFactory()).GetPosPrinterType(this.posConfiguration.Printer);

                                // A reconfigured printer setup triggers an application restart.
                                // Start-up returns false without starting the remaining devices.
                                bool setupWasReconfigured = ConfigurationSetupFactory.Setup(this.posConfiguration.Printer);

                                if (setupWasReconfigured)
                                {
                                    Logger.Log.InfoFormat("Loading setup file after reconfiguration");
                                    Message.Show(this, Strings.List[2], "Automatsko podešavanje štampača za e-fiskalizaciju" + Environment.NewLine + "USPEŠNO ZAVRŠENO", "KASA ĆE SE AUTOMATSKI RESTARTOVATI." + Environment.NewLine + "Zatvorite poruku, sačekajte nekoliko sekundi...");
                                    Albeno.Pos.SCO.ApplicationManager.RestartApp(this);
                                    return false;
                                }

                                // The LPFR info button stays disabled unless the serial thermal
                                // printer passes validation below.
                                buttonLpfrInfo.Enabled = false;
                                
                                if (posPrinterType == PosPrinterType.ThermalSerial)
                                {
                                    trainingMode = (TrainingModeFiscalType)((IThermalPrinterSerialConfiguration)(posConfiguration.Printer)).TrainingMode;
                                    shortcutsMaster.DisplayTag(DisplayTagType.TrainingMode, (trainingMode == TrainingModeFiscalType.None) ? string.Empty : Strings.List[906]);
                                    var fiscalInitializator = new FiscalInitializator(host, (IThermalPrinterSerialConfiguration)(posConfiguration.Printer));
                                    // serverEsir is created only for the serial thermal printer.
                                    // The other printer types pass the field as it already stands.
                                    serverEsir = new ESIR_API.Hosts.Host("(local)");
                                    this.fiscal = Fiscals.Get(this.posConfiguration.Printer.Name, printerErrorFlagCheck, fiscalInitializator, serverEsir);
                                    this.fiscal.OnMessageReceived += Master_OnMessageReceivedInform;
                                    // The serial thermal printer always forbids void items on the
                                    // receipt; the other types take the setting from the device.
                                    noVoidItemsOnReceipt = true;
                                    this.invRequestParametersBuilder = new InvoiceRequestParametersBuilderRS(host);

                                    var thermalPrinterSerialConfigurator = new ThermalPrinterSerialConfiguratorFactory().Create(this.posConfiguration.Printer, posConfiguration, this, serverEsir);
                                    Errors thermalPrinterSerialConfiguratorErrors = thermalPrinterSerialConfigurator.ValidateInitialization();
                                    if (thermalPrinterSerialConfiguratorErrors != null)
                                    {
                                        Message.Show(this, Strings.List[0], Strings.List[18], thermalPrinterSerialConfiguratorErrors.Message);
                                        // A validation failure ends the whole process, so the
                                        // return after it is not reached.
                                        StopDevices();
                                        Environment.Exit(0);
                                        return false;
                                    }

                                    buttonLpfrInfo.Enabled = true;
                                    buttonLpfrInfo.Visible = true;
                                    // Centres the start holder horizontally; for example a width
                                    // of 1024 and a holder of 300 give x = 362.
                                    holderStart.Location = new System.Drawing.Point((Width - holderStart.Width) / 2, 0);
                                    groupsMaster.DisplayService(new DisplayLpfrInfo());
                                }

#region IJPOD
                                if (posPrinterType == PosPrinterType.Fiscal)
                                {
                                    var fiscalPrinterConfiguration = this.posConfiguration.Printer as IFiscalPrinterConfiguration;
                                    this.fiscal = Fiscals.Get(fiscalPrinterConfiguration.Name, printerErrorFlagCheck, new FiscalInitializator(), serverEsir);
                                    // Only the fiscal printer gets a port. The other types start
                                    // with a null port.
                                    port = new Port((uint)fiscalPrinterConfiguration.Port, (uint)fiscalPrinterConfiguration.BaudRate);
                                    noVoidItemsOnReceipt = this.fiscal.NoVoidItemOnFiscal;
                                    // Messages from this printer are shown only when the
                                    // error-flag check asks to notify.
                                    if (printerErrorFlagCheck.DoNotify)
                                    {
                                        fiscal.OnMessageReceived += Master_OnMessageReceivedInform;
                                    }
                                }
#endregion

#region IJPOD-RS
                                if (posPrinterType == PosPrinterType.Thermal)
                                {
                                    this.onLineFiscalizeConfiguration = OnLineFiscalizeConfigurationFactory.Create(this.posConfiguration.Printer, host);
                                    var fiscalOnLine = fiscalOnLineFactory.Create(this.posConfiguration.Printer, host, this.onLineFiscalizeConfiguration);
                                    fiscalOnLine.OnMessageReceived += Master_OnMessageReceivedInform;
                                    this.fiscal = new ThermalPrinterFactory().Create(this.posConfiguration, host, fiscalOnLine);
                                    // Decimal rounding is switched to on-line fiscalization only
                                    // for this printer type.
                                    RoundDecimalsConfiguration.Initialization(RoundDecimals.OnLineFiscalization);
                                    noVoidItemsOnReceipt = this.fiscal.NoVoidItemOnFiscal;
                                }
#endregion

                                fiscalsWrapper = new FiscalsWrapperFactory().Create(this.fiscal, serverEsir);

                                receiptsMaster.SetMaxCountItems(this.fiscal);
                                try
                                {
                                    // Secondary display failures are ignored. The display goes to
                                    // the first non-primary screen; with one monitor,
                                    // FirstOrDefault passes null.
                                    secondaryDisplay = SecondaryDisplayFactory.Create(host.SecondaryDisplay);
                                    secondaryDisplay.Show(Screen.AllScreens.FirstOrDefault((Screen s) => s.Primary == false));
                                }
                                catch
                                {
                                }

                                // fiscal stays null when the printer type matches none of the
                                // branches above, and start-up then returns false.
                                if (this.fiscal != null)
                                {
                                    if ((errors = this.fiscal.Start(port)) == null)
                                    {
                                        // The host draft helper gets the device's total rounding
                                        // rule once the device has started, before OnFiscal and
                                        // OnStart run.
                                        host.SetHostDraftItemsHelper(this.fiscal.RoundTotalOnPayment);
                                        // Start-up succeeds only here. If OnFiscal or OnStart
                                        // returns false, errors is still null. No message is
                                        // shown, but the devices are stopped and false is
                                        // returned.
                                        if (this.OnFiscal() && OnStart())
                                        {
                                            IThermalPrinterSerialConfiguration printerConfiguration = this.posConfiguration.Printer as IThermalPrinterSerialConfiguration;
                                            ReceiptObjectsFactory.Initialize(fiscal, printerConfiguration);
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
            }
            catch (LanguageNotSupportedException ex)
            {
                Logger.Log.Fatal("Albeno.Pos.UI.Forms.Master.Start()", ex);
                // An unsupported language raised anywhere during start-up maps to message 543.
                errors = new Errors(543);
            }
            catch (PosTerminalEcrClientException ex)
            {
                Logger.Log.Fatal("Albeno.Pos.UI.Forms.Master.Start()", ex);
                // Payment terminal client failures show their own exception text.
                errors = new Errors(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Log.Fatal("Albeno.Pos.UI.Forms.Master.Start()", ex);
                errors = new Errors(19);
            }

            // Shared shutdown for a fall-through or a caught exception. Every path that reaches
            // here returns false.
            if (errors != null)
            {
                Message.Show(this, Strings.List[0], Strings.List[18], errors.Message);
            }

            StopDevices();
            return false;
        }

        /// <summary>
        /// Stops what Start started: the host, the fiscal device, the reader, the card terminal and the scale (after a
        /// failed start, and when the window closes).
        /// </summary>
        private void StopDevices()
        {
            if (host != null)
            {
                host.Stop();
            }

            if (fiscal != null)
            {
                fiscal.Stop();
            }

            if (readerPrimary != null)
            {
                readerPrimary.Stop();
            }
            if (posTerminal != null)
            {
                posTerminal.Disconnect();
            }

            if (scale != null)
            {
                scale.Stop();
            }
        }

        internal void Master_OnMessageReceivedInform(object sender, MessageReceivedDisplay messageReceivedDisplay)
        {
            // Null or empty messages, and design mode, are ignored without touching the display
            // state.
            if (this.DesignMode || messageReceivedDisplay == null || String.IsNullOrEmpty(messageReceivedDisplay.Message))
                return;

            groupsMaster.DisplayServiceStateReset(messageReceivedDisplay.FlagState);

            // Non-info messages interrupt the cashier. The form is brought forward only for
            // on-line fiscalization or a TmSrb device.
            if (messageReceivedDisplay.DisplayType != MessageReceivedDisplayType.Info)
            {
                if (fiscal.OnLineFiscalization || fiscal is TmSrb)
                {
                    this.BringToFront();
                    Activate();
                }
                if (messageReceivedDisplay.DisplayType == MessageReceivedDisplayType.Dialog)
                {
                    if (!Permit.Show(this, FiscalHelperSrbStatus.GetSDCTypeChangeMessage, string.Format("Nedostupnost {0}-PFR-a", FiscalHelperSrbStatus.GetSDCTypeFlag())))
                    {
                        // A refused dialog is recorded on the message object as Unknown. Dialogs
                        // and alerts never reach the info tag below.
                        messageReceivedDisplay.DisplayType = MessageReceivedDisplayType.Unknown;
                    }
                    return;
                }
                else
                {
                    MessageAlert.Show(this, messageReceivedDisplay.Message);
                    return;
                }
            }

            this.shortcutsMaster.DisplayTag(DisplayTagType.FiscalizationOnLineInfo, messageReceivedDisplay.Message);
        }


        /// <summary>
        /// Wpos.
        /// </summary>
        public void Wpos()
        {
            // The alert states that an active loyalty card is not supported here. The card is
            // signed off and its effects are reversed on the current receipt before the import
            // dialog opens.
            if (this.receiptModifiersManager.IsActive)
            {
                MessageAlert.Show(this, "LOYALTY KARTICA BIĆE ODJAVLJENA, OPCIJA NIJE PODRŽANA!", Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                this.DeactivateLoyalty();
                ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);

                this.buttonLoyalty.Ptr = this.loyaltyButtonChoiceModifier.ButtonPtr;
            }

            Albeno.Pos.UI.Forms.Wpos wposDocuments = new Albeno.Pos.UI.Forms.Wpos(host);

            GenericDocumentChoice genericDocumentChoice = null;
            // The chooser appears only with two or more document codes. With none or one,
            // DocumentId stays null. Cancelling the chooser abandons the import.
            if (host.User.Point.Sector.ImportWposDocumentAlphaCodes != null && host.User.Point.Sector.ImportWposDocumentAlphaCodes.Count > 1)
            {
                genericDocumentChoice = new GenericDocumentChoice(456, host.User.Point.Sector.ImportWposDocumentAlphaCodes);
                genericDocumentChoice.ShowDialog();
                ThreeStateResultType result = genericDocumentChoice.Result;
                if (result != ThreeStateResultType.Ok)
                {
                    return;
                }
            }

            wposDocuments.DocumentId = (genericDocumentChoice != null && !string.IsNullOrEmpty(genericDocumentChoice.SelectedCode)) ? genericDocumentChoice.SelectedCode: null;

            if (DialogResult.OK == wposDocuments.ShowDialog(this))
            {
                BasketWpos basketWpos = wposDocuments.Basket;
                Draft draft = basketWpos.Draft();

                // A draft of more than 250 items is rejected with message 139 before anything is
                // booked or deposited; exactly 250 is accepted.
                if (draft.Items.Count <= 250)
                {
                    Refresh();

                    Wait wait = Wait.Show(Strings.List[231]);
                    Albeno.Pos.Devices.Deposit deposit = new Albeno.Pos.Devices.Deposit();
                    // The server booking and the zero deposit both run before either result is
                    // checked, so a booking can already exist when the fiscal deposit fails.
                    Errors errorsHostServer = host.Server.BasketWpos(basketWpos, (int)host.User.Point.Sector.Unit.Ptr, (int)host.User.Point.Sector.Ptr, host.Wpos.Sector, host.User.Point.Sector.Unit.Year, host.User.Ptr);

                    Errors errorsFiscal = fiscal.Deposit(deposit, 0);
                    wait.Close();

                    if (errorsHostServer == null)
                    {
                        if (errorsFiscal == null)
                        {
                            // Label, then the item count left-aligned and the total right-aligned
                            // in 10 characters each. For example, 12 items worth 1234.5 give "12
                            // " and, under a culture with comma grouping, "  1,234.50".
                            fiscal.Display(String.Format("{0}{1,-10}{2,10}", Strings.List[118], draft.Items.Count.ToString(Albeno.Pos.Formats.Digits.Local), draft.Items.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));

                            secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                            IList<IReceiptModifier> receiptModifiers = new List<IReceiptModifier>();
                            IReceiptModifier receiptModifier = null;
                            // Only the first SuperCardRedemption modifier is carried over to the
                            // imported sale. Other active modifiers are not applied to it.
                            foreach (var element in this.receiptModifiersManager.GetModifiers)
                            {
                                if (element.Discount == DiscountType.SuperCardRedemption)
                                {
                                    receiptModifier = element;
                                    break;
                                }
                            }
                            if (receiptModifier != null)
                            {
                                receiptModifiers.Clear();
                                // In this display mode the report modifier is placed ahead of the
                                // redemption in the list passed to both ModifyReceipt and
                                // ModifyDraft.
                                if (fiscal.FiscalItemDiscountDisplay == FiscalItemDiscountDisplay.NoDiscountRedemptionIfAny)
                                {
                                    receiptModifiers.Add(new WPosDiscountReportReceiptModifier());
                                }
                                receiptModifiers.Add(receiptModifier);
                                this.receiptModifiersManager.ModifyReceipt(receiptModifiers, BillClosingType.Normal, this.receiptsMaster.Receipt);
                                // External items are marked as discountable before ModifyDraft,
                                // which runs on the draft after the receipt has been modified.
                                foreach (var draftItem in draft.Items)
                                {
                                    draftItem.AllowDiscountOnExternalItem = true;
                                }
                                this.receiptModifiersManager.ModifyDraft(receiptModifiers, BillClosingType.Normal, draft);

                            };
                            // draft.Items.Total is read after ModifyDraft, so the amount to pay
                            // can differ from the total written to the fiscal display above.
                            Paids paids = new Paids(host, posTerminal, fiscal, draft.Items.Total, deposit, fiscal.PaidBorder, fiscal.PaidHeader, receiptModifiersManager.IsActive, Albeno.Pos.SCO.GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(basketWpos, this.host.User.Point.StaticItems.GetInteger(StaticItemType.PaymentAdditionalUI)), this.backsReturnedGoods, new PaymentImplemeterFactory().Create(this.host.User.Point.Sector.PaymentTaxFree, draft, this.partnerProxy));
                            // While the payment dialog is open, scanned input is routed to it
                            // through buffer and the QR reader is enabled. Both are restored once
                            // the dialog closes, whatever its result.
                            this.buffer = paids;
                            SetReaderQR(true);
                            paids.Start(null);

                            paids.ShowDialog(this);
                            this.buffer = this;
                            SetReaderQR(false);
                            if (paids.Result != null)
                            {
                                wait = Wait.Show(Strings.List[230]);

                                draft.Payments = paids.Result;

                                // The card slip is printed after payment and before the bill is
                                // closed, so it is printed even when closing fails.
                                EftPaymentPrintSlip.Print(draft.Payments, fiscal, 2);

                                // Returned goods collected in the payment dialog are kept on the
                                // form and attached to the draft before closing.
                                this.backsReturnedGoods = paids.ReturnedGoods;
                                draft.BacksReturnedGoods = this.backsReturnedGoods;

                                bool needToRollback = false;
                                // CloseBillWpos returns 0 on success. Any other value is a message
                                // index, negated when the draft is to be logged and the form
                                // closed. For example -87 shows Strings.List[87], logs under
                                // "ptr-wpos" and closes. 349 also asks whether to reset the
                                // controls.
                                int resultValue = CloseBillWpos(draft, basketWpos, ref needToRollback);

                                if (resultValue == 0)
                                {
                                    OnDraft(draft);
                                    OnSetTransaction(draft);
                                    ResetControls();
                                    wait.Close();
                                    return;
                                }

                                wait.Close();
                                // A Ptr2 above zero identifies a basket booked on the server. It
                                // is released whenever the bill is not closed, here and on the
                                // cancel path below.
                                if (basketWpos.Ptr2 > 0)
                                {
                                    host.Server.BasketWpos(basketWpos.Ptr2, (int)host.User.Point.Sector.Unit.Ptr);
                                }

                                Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[resultValue < 0 ? -resultValue : resultValue]);

                                if (resultValue < 0)
                                {
                                    Logs(draft, "ptr-wpos");
                                }

                                if (resultValue == 349)
                                {
                                    if (Permit.Show(this, Strings.List[340], Strings.List[341]))
                                    {
                                        ResetControls();
                                    }
                                }

                                // A rollback request takes precedence. The draft is reset and the
                                // form stays open even for a negative result.
                                if (needToRollback)
                                {
                                    OnDraftReset();
                                    return;
                                }

                                if (resultValue < 0)
                                {
                                    Close();
                                }
                                return;
                            }

                            // Cancelled payment: the redemption is reversed against a new receipt
                            // holding one item built from the fiscal device, not against the
                            // current receipt.
                            Receipt receipt = new Receipt();
                            receipt.Items.Add(new ReceiptItem(fiscal));
                            if (receiptModifier != null)
                            {
                                receiptModifiers.Clear();
                                receiptModifiers.Add(receiptModifier);
                                this.receiptModifiersManager.ReverseReceipt(receiptModifiers, receipt);
                            }

                            // Forty spaces overwrite the count and total written above.
                            fiscal.Display(new string(' ', 40));

                            secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

                            if (basketWpos.Ptr2 > 0)
                            {
                                host.Server.BasketWpos(basketWpos.Ptr2, (int)host.User.Point.Sector.Unit.Ptr);
                            }

                            return;
                        }

                        if (basketWpos.Ptr2 > 0)
                        {
                            host.Server.BasketWpos(basketWpos.Ptr2, (int)host.User.Point.Sector.Unit.Ptr);
                        }

                        Message.Show(this, Strings.List[0], Strings.List[227], Strings.List[32]);
                        return;
                    }

                    Message.Show(this, Strings.List[2], Strings.List[229], errorsHostServer.Message);
                    return;
                }

                Message.Show(this, Strings.List[2], Strings.List[227], Strings.List[139]);
            }
        }

        /// <summary>
        /// Spos.
        /// </summary>
        public void Spos()
        {
            Albeno.Pos.UI.Forms.Spos spos = new Albeno.Pos.UI.Forms.Spos(host);

            if (DialogResult.OK == spos.ShowDialog(this))
            {
                BasketSpos basket = spos.Basket;
                Draft draft = basket.Draft();

                // Same 250-item limit as in Wpos; larger drafts stop with message 139 before the
                // deposit.
                if (draft.Items.Count <= 250)
                {
                    Refresh();

                    Wait wait = Wait.Show(Strings.List[231]);
                    Albeno.Pos.Devices.Deposit deposit = new Albeno.Pos.Devices.Deposit();
                    // The zero deposit runs before any payment. If it fails, the import stops with
                    // message 32.
                    Errors errors = fiscal.Deposit(deposit, 0);
                    wait.Close();

                    if (errors == null)
                    {
                        PaymentCollection paymentCollection = null;

                        // Partner-paid baskets skip the payment dialog. The whole total becomes
                        // one payment for the sector partner, tagged with the basket's partner.
                        // Without a sector partner the import stops with message 395.
                        if (basket.PaidPartner)
                        {
                            if (host.User.Point.Sector.Partner != null)
                            {
                                paymentCollection = new PaymentCollection();
                                Payment payment = new Payment(host.User.Point.Sector.Partner.Id, draft.Items.Total, host.User.Point.Sector.Partner.Fiscal);
                                payment.Partner = basket.PartnerPtr;
                                paymentCollection.Add(payment);
                            }
                            else
                            {
                                Message.Show(this, Strings.List[0], Strings.List[227], Strings.List[395]);
                                return;
                            }
                        }
                        else
                        {
                            fiscal.Display(String.Format("{0}{1,-10}{2,10}", Strings.List[118], draft.Items.Count.ToString(Albeno.Pos.Formats.Digits.Local), draft.Items.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));

                            secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                            Paids paids = new Paids(host, posTerminal, fiscal, draft.Items.Total, deposit, fiscal.PaidBorder, fiscal.PaidHeader, receiptModifiersManager.IsActive, Albeno.Pos.SCO.GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(draft, host.User.Point.StaticItems.GetInteger(StaticItemType.PaymentAdditionalUI)), backsReturnedGoods, new PaymentImplemeterFactory().Create(host.User.Point.Sector.PaymentTaxFree, draft, partnerProxy));
                            this.buffer = paids;
                            SetReaderQR(true);
                            paids.Start(null);

                            paids.ShowDialog(this);
                            this.buffer = this;
                            SetReaderQR(false);
                            if (paids.Result != null)
                            {
                                paymentCollection = paids.Result;
                            }
                            else
                            {
                                fiscal.Display(new string(' ', 40));

                                secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                            }
                        }

                        // A cancelled payment leaves paymentCollection null, and an empty
                        // collection is treated the same. Either way the method ends without
                        // closing the bill or showing a message.
                        if (paymentCollection != null && paymentCollection.Count > 0)
                        {
                            wait = Wait.Show(Strings.List[230]);

                            draft.Payments = paymentCollection;

                            bool needToRollback = false;
                            int resultValue = CloseBillSpos(draft, basket, ref needToRollback);

                            // Same result convention as in Wpos, but OnSetTransaction is not
                            // called here.
                            if (resultValue == 0)
                            {
                                OnDraft(draft);
                                ResetControls();
                                wait.Close();
                                return;
                            }

                            wait.Close();
                            Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[resultValue < 0 ? -resultValue : resultValue]);

                            if (resultValue < 0)
                            {
                                Logs(draft, "ptr-spos");
                            }

                            if (resultValue == 349)
                            {
                                if (Permit.Show(this, Strings.List[340], Strings.List[341]))
                                {
                                    ResetControls();
                                }
                            }

                            if (needToRollback)
                            {
                                OnDraftReset();
                                return;
                            }

                            if (resultValue < 0)
                            {
                                Close();
                            }

                            return;
                        }
                    }
                    else
                    {
                        Message.Show(this, Strings.List[0], Strings.List[227], Strings.List[32]);
                        return;
                    }
                }
                else
                {
                    Message.Show(this, Strings.List[2], Strings.List[227], Strings.List[139]);
                }
            }
        }
    }
}
