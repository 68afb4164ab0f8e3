/*
 * Runs the point-of-sale form's startup sequence and two flows that import a prepared basket from
 * a server and pay it at this till. Start loads company data and string tables, then builds the
 * devices: card readers, scales, payment terminal, server link, fiscal printer and secondary
 * display. It stores them in form fields that the import flows and the event handler use later.
 * Master_OnMessageReceivedInform is hooked to the fiscal objects during Start and routes their
 * status messages to dialogs, alerts or a shortcut tag. Wpos and Spos each turn an imported basket
 * into a draft, take a zero deposit from the fiscal device, collect payment, and close the bill
 * through CloseBillWpos or CloseBillSpos.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Ixnenor.Cs300.Core;
    using Albeno.Commons.Diagnostics;
    using Albeno.Pos.Configuration;
    using Albeno.Pos.Devices;
    using Albeno.Pos.Devices.Printers.Raw;
    using Albeno.Pos.Devices.Scales;
    using Albeno.Pos.Discounts;
    using Albeno.Pos.Display;
    using Albeno.Pos.EuroCoupons;
    using Albeno.Pos.Fiscal.Hubie;
    using Albeno.Pos.Formats;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.Invoker;
    using Albeno.Pos.Kpos2;
    using Albeno.Pos.Partners;
    using Albeno.Pos.PaymentTaxFree;
    using Albeno.Pos.SCO;
    using Albeno.Pos.SuperCard;
    using Albeno.Pos.UI.Controls;
    using ESIR_API.Hosts;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Windows.Forms;

    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        /// <summary>
        /// Returns true only when every configured device starts and both OnFiscal and OnStart
        /// succeed. A failure that reaches the end of the method shows the stored error and stops
        /// the host, fiscal device, primary reader, payment terminal and scale. The early returns
        /// inside the try leave through the return statement and skip that stop block.
        /// </summary>
        public bool Start()
        {
            // Holds the result of the latest checked step. When a device start fails, the nested
            // conditions below are skipped and the message at the end shows the value stored here.
            Errors errors = new Errors(19);
            try
            {
                company = new Albeno.Pos.Hosts.CompanyData();
                // Company data must load first because its LanguageId selects the string and digit
                // tables initialized just after. Until then, Strings.List gives whatever table was
                // loaded before.
                errors = host.GetCompanyData(posConfiguration.PosNumber, company);
                if (errors != null)
                {
                    Message.Show(this, Strings.List[0], Strings.List[18], errors.Message);
                    return false;
                }

                // A LanguageNotSupportedException raised in this block is caught below and mapped
                // to error 543.
                Strings.Initialize(company.LanguageId);
                Digits.Initialize(company.LanguageId);
                BoardLetter.Initialize(company.LanguageId);

                // The card web-service status checker runs only when internal cards are
                // configured; the same section sets up host.Carder further down.
                if (posConfiguration.InternalCards != null)
                    receiptsMaster.WebServiceStatusChecker(posConfiguration, company, posConfiguration.InternalCards.ServerUrl);

                receiptsMaster.DisplayIsSCO(SCO.Configuration.JE_SCO);

                receiptsMaster.PassConnectionString(host.ConnectionString);

                {
                    // Static items must be loaded before the receipt-list layout check below reads
                    // host.StaticItems.
                    errors = host.GetStaticItems();
                    if (errors != null)
                    {
                        Message.Show(this, Strings.List[0], Strings.List[18], errors.Message);
                        return false;
                    }
                }

                receiptsMaster.OnReceiptsInitFinished(new ClockSubjectFactory().Create(host));

                // Arrow buttons for the receipt list are wired only on a non-SCO till whose layout
                // static item equals 1.
                if (SCO.Configuration.JE_SCO == false && host.StaticItems.GetInteger(StaticItemType.ModelButtonReceiptListLayout) == 1)
                {
                    this.receiptsMaster.ArrowUpClicked += new EventHandler(receiptsMaster_ArrowUpClicked);
                    this.receiptsMaster.ArrowDownClicked += new EventHandler(receiptsMaster_ArrowDownClicked);
                    this.receiptsMaster.InitializeConfiguration(true);
                }

                // The idle manager is created with this touch flag, so Touch must be set before
                // the factory call.
                Touch = (posConfiguration.Mode == PosModeType.Touch);

                IIdleManager idleManager = IdleManagerFactory.Create(host, Touch);

                IdleManagerContext.Initialize(idleManager);
                IdleManagerContext.Current.IdleTimeout += new EventHandler(IdleManager_IdleTimeout);
                Setup.Initialize(host.ConnectionString);

                string pos_version = string.Empty;
                try
                {
                    string[] pva = System.Windows.Forms.Application.ProductVersion.Split(new Char[] { '.' });
                    if (pva.Length == 4)
                    {
                        for (int i = 0; i < 3; i++)
                            pos_version += pva[i] + (i != 2 ? "." : string.Empty);
                    }
                    Setup.SetValueCustom("pos.version", pos_version.Trim(), 1);
                }
                catch
                {
                    pos_version = string.Empty;
                }

                // The card client takes its server URL, validity minutes and alternate-track flag
                // from the internal-cards configuration.
                if (posConfiguration.InternalCards != null)
                {
                    host.Carder = new Hosts.Carder(posConfiguration.InternalCards.ServerUrl);
                    host.Carder.ValidMinutes = posConfiguration.InternalCards.ValidMinutes;
                    host.Carder.Alter = posConfiguration.InternalCards.UseAlterTrack;
                }

                // Port number 3 in the configuration becomes the serial port name "COM3".
                if (posConfiguration.CheckoutScale != null)
                {
                    Albeno.Ixnenor.Cs300.Core.Configuration bizerbaConfiguration = new Albeno.Ixnenor.Cs300.Core.Configuration();
                    bizerbaConfiguration.SerialPortName = string.Concat("COM", posConfiguration.CheckoutScale.Port);
                    bizerbaConfiguration.CommunicationTimeout = 2000;

                    checkoutScale = BizerbaCs300.Create(bizerbaConfiguration);
                }

                // The payment terminal is built and then connected. If Connect returns an error,
                // the alert is shown and posTerminal is set to null, so startup continues without
                // a terminal.
                if (posConfiguration.Eft != null)
                {
                    IPosTerminalConfiguration terminal = new PosTerminalConfiguration();
                    terminal.Name = posConfiguration.Eft.Name;
                    terminal.Port = posConfiguration.Eft.Port;
                    terminal.InstallmentsCapability = posConfiguration.Eft.InstallmentsCapability;
                    terminal.LoginRepeat = posConfiguration.Eft.LoginRepeat;
                    terminal.TransactionTimeout = posConfiguration.Eft.TransactionTimeout;
                    terminal.CashierId = "2";
                    terminal.CashierPassword = "12345";
                    terminal.PrintToPrinter = posConfiguration.Eft.PrintFlag;
                    terminal.LanCommunication = posConfiguration.Eft.LanCommunication;
                    posTerminal = new DefaultPosTerminalFactory().Create(terminal, host);
                    IPosTerminalConnectionOffLine posTerminalConnectionOffLine = new PosTerminalConnectionOffLineFactory().Create(terminal, posTerminal);

                    Errors posTerminalConnectionCreateFailed = posTerminalConnectionOffLine.Connect();
                    if (posTerminalConnectionCreateFailed != null)
                    {
                        MessageAlert.Show(this, posTerminalConnectionCreateFailed.Message);
                        posTerminal = null;
                    }
                }

                // The button layout helper is created from the host and initialized before the
                // readers start.
                this.buttonLayoutHelper = new ButtonLayoutHelperFactory().Create(this.host);
                this.buttonLayoutHelper.ButtonLayoutHelperInitialize();

                // Readers start in a fixed order: primary, secondary, QR. Each later step runs
                // only when the earlier reader is absent or its Start returned null. A failing
                // Start leaves its error in errors, and control drops to the failure message at
                // the end.
                if (posConfiguration.ReaderPrimary != null)
                    readerPrimary = new Reader();
                if (readerPrimary != null)
                    readerPrimary.ReadBuffer += new Reader.ReaderEventHandler(Reader_ReadBuffer);
                // The assignment inside the condition stores the primary reader's start result, so
                // a failure is kept for the final message.
                if (readerPrimary == null || (errors = readerPrimary.Start(new Albeno.Pos.Devices.Serials.Port((uint)posConfiguration.ReaderPrimary.Port, (uint)posConfiguration.ReaderPrimary.BaudRate))) == null)
                {
                    if (posConfiguration.ReaderSecondary != null)
                        readerSecondary = new Reader();
                    if (readerSecondary != null)
                        readerSecondary.ReadBuffer += new Reader.ReaderEventHandler(Reader_ReadBuffer);
                    // The secondary reader is checked the same way and can end startup in the same
                    // manner.
                    if (readerSecondary == null || (errors = readerSecondary.Start(new Albeno.Pos.Devices.Serials.Port((uint)posConfiguration.ReaderSecondary.Port, (uint)posConfiguration.ReaderSecondary.BaudRate))) == null)
                    {
                        if (posConfiguration.ReaderQR != null)
                            readerQR = new ReaderQR();
                        if (readerQR != null)
                            readerQR.ReadBuffer += new ReaderQR.ReaderEventHandler(Reader_ReadBufferQR);
                        // The QR reader gets its own handler, Reader_ReadBufferQR, and is started
                        // with a single byte 0x0D (ASCII carriage return) in addition to the port.
                        if (readerQR == null || (errors = readerQR.Start(new Albeno.Pos.Devices.Serials.Port((uint)posConfiguration.ReaderQR.Port, (uint)posConfiguration.ReaderQR.BaudRate), new byte[] { 0x0D })) == null)
                        {
                            // A scale is looked up only when configured, and Start is called on it
                            // only if the lookup returned an object.
                            if (posConfiguration.Scale != null)
                                scale = Scale.Get(posConfiguration.Scale);
                            if (scale != null)
                                scale.Start();
                            // This is an assignment: WeightMultiply becomes true exactly when a
                            // scale exists, and in that case the digits control gets promptMaster
                            // as its owner.
                            if (promptMaster.WeightMultiply = (scale != null))
                                digitsMaster.Owner = promptMaster;

                            // With no server configured this passes. Otherwise host.Server must
                            // resolve to a non-null server, and a null result ends startup with
                            // errors still null from the steps above, so no message is shown at
                            // the end.
                            if (posConfiguration.Server == null || (host.Server = Albeno.Pos.Hosts.Servers.Get(posConfiguration.Server, host)) != null)
                            {
                                int value;

                                // The signal agent configuration is checked against the server
                                // settings. An error here shows a configuration message and
                                // returns at once.
                                IEpSignalAgentManager epSignalAgentClientManager = new EpSignalAgentManager();
                                errors = epSignalAgentClientManager.CheckConfiguration(posConfiguration.Server);
                                if (errors != null)
                                {
                                    Message.Show(this, Strings.List[0], "GREŠKA PODEŠAVANJA" + Environment.NewLine + "Za nastavak rada, kontaktirajte Vašeg administratora.", errors.Message);
                                    return (false);
                                }

                                if (posConfiguration.Server != null)
                                {
                                    // When no agent IP is configured, the first address that DNS
                                    // returns for the local host name is used.
                                    agentIp = posConfiguration.Server.AgentIp;
                                    if (string.IsNullOrEmpty(agentIp))
                                        agentIp = Dns.GetHostAddresses(Dns.GetHostName())[0].ToString();
                                }

                                // Kpos, Wpos and Spos are mutually exclusive in this chain. When
                                // more than one is configured, Kpos wins, then Wpos.
                                if (posConfiguration.Kpos != null)
                                {
                                    try
                                    {
                                        // Any exception while building these host objects is
                                        // swallowed, and the matching host property is then left
                                        // unassigned.
                                        host.Kpos2 = new Albeno.Pos.Kpos2.Host(host.Server.Ptr, posConfiguration.Kpos.DepartmentCode);
                                        value = posConfiguration.Kpos.DiscountPercent;

                                        // Only a discount percent from 10 to 99 is applied: 25
                                        // sets Off to 25, while 5 or 100 leaves Off as it was.
                                        if (value >= 10 && value <= 99)
                                            host.Kpos2.Off = value;
                                    }
                                    catch
                                    {
                                    }
                                }
                                else if (posConfiguration.Wpos != null)
                                {
                                    try
                                    {
                                        Albeno.Pos.Hosts.Wpos wposHost = new Albeno.Pos.Hosts.Wpos(posConfiguration.Wpos.Hostname);
                                        wposHost.Sector = posConfiguration.Wpos.DepartmentCode;
                                        wposHost.AllowCoupons = posConfiguration.Wpos.AllowCoupons;
                                        host.Wpos = wposHost;
                                    }
                                    catch
                                    {
                                    }
                                }
                                else if (posConfiguration.Spos != null)
                                {
                                    try
                                    {
                                        Albeno.Pos.Hosts.Spos sposHost = new Albeno.Pos.Hosts.Spos(posConfiguration.Spos.Hostname);
                                        sposHost.Sector = posConfiguration.Spos.DepartmentCode;
                                        host.Spos = sposHost;
                                    }
                                    catch
                                    {
                                    }
                                }

                                // Stays null unless the fiscal-printer branch below assigns a
                                // serial port. It is the argument passed to fiscal.Start.
                                PortCloser portCloser = null;

                                OnLineFiscalizeFactory fiscalizeFactory = new OnLineFiscalizeFactory(company.TaxRates);
                                IPrinterErrorFlagCheck printerErrorFlagCheck = PrinterErrorFlagCheckFactory.Create(posConfiguration.Printer.Name, this.host.ConnectionString);
                                PosPrinterType printerType = new PosPrinterTypeFactory().GetPosPrinterType(posConfiguration.Printer);

                                // When the setup step reports that it reconfigured the printer,
                                // the app restarts and Start returns false without the cleanup
                                // block.
                                Boolean setupLpfrSucceeded = ConfigurationSetupFactory.Setup(posConfiguration.Printer);

                                if (setupLpfrSucceeded)
                                {
                                    Logger.Log.InfoFormat("Loading setup file after reconfiguration");
                                    Message.Show(this, Strings.List[2], "Automatsko podešavanje štampača za e-fiskalizaciju" + Environment.NewLine + "USPEŠNO ZAVRŠENO", "KASA ĆE SE AUTOMATSKI RESTARTOVATI." + Environment.NewLine + "Zatvorite poruku, sačekajte nekoliko sekundi...");
                                    ApplicationManager.RestartApp(this);
                                    return false;
                                }

                                // The LPFR info button stays disabled unless the thermal-serial
                                // branch below enables it.
                                buttonLpfrInfo.Enabled = false;
                                // The three printer-type branches are independent if statements.
                                // Only the matching one assigns fiscal, and a type that matches
                                // none leaves fiscal as it was before.
                                if (printerType == PosPrinterType.ThermalSerial)
                                {
                                    // The training mode comes from the thermal-serial
                                    // configuration. A training tag is shown only when the mode is
                                    // not NoTrainingMode.
                                    this.trainingMode = (TrainingModeFiscalType)((IThermalPrinterSerialConfiguration)posConfiguration.Printer).TrainingMode;
                                    this.shortcutsMaster.DisplayTag(DisplayTagType.TrainingMode, this.trainingMode != TrainingModeFiscalType.NoTrainingMode ? Strings.List[906] : string.Empty);

                                    IFiscalInitializator thermalPrinterInitializator = new FiscalInitializator(this.host, (IThermalPrinterSerialConfiguration)this.posConfiguration.Printer);

                                    // serverEsir is assigned only in this branch, and the
                                    // fiscal-printer branch and the wrapper below receive the
                                    // field as it stands.
                                    serverEsir = new ESIR_API.Hosts.Host("(local)");
                                    fiscal = Fiscals.Get(posConfiguration.Printer.Name, printerErrorFlagCheck, thermalPrinterInitializator, serverEsir);

                                    fiscal.OnMessageReceived += new OnMessageReceivedHandler(Master_OnMessageReceivedInform);

                                    // This printer type always disallows void items on the
                                    // receipt, whereas the other two branches ask the device.
                                    this.noVoidItemsOnReceipt = true;

                                    this.invRequestParametersBuilder = new InvoiceRequestParametersBuilderRS(this.host);

                                    // If initialization validation fails, the error is shown and
                                    // Environment.Exit ends the process, so the return after it
                                    // does not run.
                                    IThermalPrinterSerialFiscalizatior fiscalizatior = new ThermalPrinterSerialConfiguratorFactory().Create((IThermalPrinterSerialConfiguration)posConfiguration.Printer, posConfiguration, this, serverEsir);
                                    Errors errInvalidation = fiscalizatior.ValidateInitialization();
                                    if (errInvalidation != null)
                                    {
                                        Message.Show(this, Strings.List[0], Strings.List[18], errInvalidation.Message);
                                        Environment.Exit(0);
                                        return false;
                                    }

                                    this.buttonLpfrInfo.Enabled = true;
                                    this.buttonLpfrInfo.Visible = true;

                                    // Centers holderStart horizontally: with a form width of 1024
                                    // and a holder width of 400, X becomes 312.
                                    holderStart.Location = new Point((this.Width - holderStart.Width) / 2, 0);

                                    groupsMaster.DisplayService(new DisplayLpfrInfo());
                                }
                                // The fiscal-printer branch opens a serial port from the
                                // configured port and baud rate. It forwards device messages to
                                // the handler only when the error-flag check asks to notify.
                                if (printerType == PosPrinterType.Fiscal)
                                {
                                    IFiscalPrinterConfiguration fiscalPrinter = posConfiguration.Printer as IFiscalPrinterConfiguration;

                                    fiscal = Fiscals.Get(fiscalPrinter.Name, printerErrorFlagCheck, new FiscalInitializator(), serverEsir);

                                    portCloser = new Albeno.Pos.Devices.Serials.Port((uint)fiscalPrinter.Port, (uint)fiscalPrinter.BaudRate);
                                    noVoidItemsOnReceipt = fiscal.NoVoidItemOnFiscal;

                                    if (printerErrorFlagCheck.DoNotify)
                                        fiscal.OnMessageReceived += new OnMessageReceivedHandler(Master_OnMessageReceivedInform);
                                }
                                // The online thermal branch builds an online fiscalizer, hooks its
                                // messages, and wraps it in a thermal printer. It then sets
                                // rounding for online fiscalization.
                                if (printerType == PosPrinterType.Thermal)
                                {
                                    this.onLineFiscalizeConfiguration = OnLineFiscalizeConfigurationFactory.Create(posConfiguration.Printer, host);

                                    IOnLineFiscalize onLineFiscalize = fiscalizeFactory.Create(posConfiguration.Printer, this.host, this.onLineFiscalizeConfiguration);
                                    onLineFiscalize.OnMessageReceived += new OnMessageReceivedHandler(Master_OnMessageReceivedInform);

                                    fiscal = new Devices.ThermalPrinter.ThermalPrinterFactory().Create(posConfiguration, host, onLineFiscalize);
                                    Devices.ThermalPrinter.RoundDecimalsConfiguration.Initialization(Devices.ThermalPrinter.RoundDecimals.OnLineFiscalization);
                                    noVoidItemsOnReceipt = fiscal.NoVoidItemOnFiscal;
                                }

                                // The wrapper and the receipt item limit both read fiscal, so they
                                // must follow the printer branches.
                                fiscalsWrapper = new FiscalsWrapperFactory().Create(fiscal, serverEsir);

                                receiptsMaster.SetMaxCountItems(fiscal);

                                // A secondary display failure is ignored. FirstOrDefault passes
                                // null when no non-primary screen exists.
                                try
                                {
                                    secondaryDisplay = SecondaryDisplayFactory.Create(host.SecondaryDisplay);
                                    secondaryDisplay.Show(Screen.AllScreens.FirstOrDefault(s => !s.Primary));
                                }
                                catch
                                {
                                }

                                // Success needs a non-null fiscal device, a null result from its
                                // Start, then true from both OnFiscal and OnStart. A false from
                                // either hook falls to cleanup with errors null, so no message is
                                // shown.
                                if (fiscal != null && (errors = fiscal.Start(portCloser)) == null)
                                {
                                    errors = null;
                                    // The draft-items helper takes the fiscal device's
                                    // total-rounding setting, which is available only after the
                                    // device has started.
                                    host.SetHostDraftItemsHelper(fiscal.RoundTotalOnPayment);

                                    if (OnFiscal())
                                    {
                                        if (OnStart())
                                        {
                                            // The as cast gives null for any printer that is not
                                            // thermal-serial, and that null is passed on to the
                                            // receipt objects factory.
                                            IThermalPrinterSerialConfiguration thermalSerialPrinter = posConfiguration.Printer as IThermalPrinterSerialConfiguration;
                                            ReceiptObjectsFactory.Initialize(fiscal, thermalSerialPrinter);
                                            return (true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (LanguageNotSupportedException languageNotSupportedException)
            {
                // Each handler logs the exception and sets errors so that the message and cleanup
                // below run: 543 for an unsupported language, the terminal's own message for ECR
                // client errors, and 19 for anything else.
                Logger.Log.Fatal("Albeno.Pos.UI.Forms.Master.Start()", languageNotSupportedException);
                errors = new Errors(543);
            }
            catch (PosTerminalEcrClientException terminalEcrClientException)
            {
                Logger.Log.Fatal("Albeno.Pos.UI.Forms.Master.Start()", terminalEcrClientException);
                errors = new Errors(terminalEcrClientException.Message);
            }
            catch (Exception exception)
            {
                Logger.Log.Fatal("Albeno.Pos.UI.Forms.Master.Start()", exception);
                errors = new Errors(19);
            }

            // Reached after a caught exception or after any nested condition failed. A null errors
            // value skips the message, but cleanup still runs.
            if (errors != null)
                Message.Show(this, Strings.List[0], Strings.List[18], errors.Message);

            // Stops the started objects in this order: host, fiscal, primary reader, payment
            // terminal, scale.
            if (host != null)
                host.Stop();
            if (fiscal != null)
                fiscal.Stop();
            if (readerPrimary != null)
                readerPrimary.Stop();
            if (posTerminal != null)
                posTerminal.Disconnect();
            if (scale != null)
                scale.Stop();

            return (false);
        }

        /// <summary>
        /// Receives status messages from the fiscal objects hooked during Start. Null or empty
        /// messages, and calls in design mode, are ignored.
        /// </summary>
        internal void Master_OnMessageReceivedInform(object sender, MessageReceivedDisplay messageReceivedDisplay)
        {
            if (DesignMode == true || messageReceivedDisplay == null || string.IsNullOrEmpty(messageReceivedDisplay.Message) == true)
                return;

            // The service state is reset from the message's flag before the display type is looked
            // at, so every non-empty message updates it.
            this.groupsMaster.DisplayServiceStateReset(messageReceivedDisplay.FlagState);

            if (messageReceivedDisplay.DisplayType != MessageReceivedDisplayType.Info)
            {
                // The form is brought forward only for online fiscalization or the TmSrb device,
                // so a warning is not hidden behind another window.
                if (this.fiscal.OnLineFiscalization == true || this.fiscal is Albeno.Pos.Devices.TmSrb)
                {
                    BringToFront();
                    this.Activate();
                }

                if (messageReceivedDisplay.DisplayType == MessageReceivedDisplayType.Dialog)
                {
                    // Dialog messages ask for confirmation. When the user declines, DisplayType is
                    // set to Unknown on the event object, which the raiser sees after the handler
                    // returns.
                    if (!Permit.Show(this, FiscalHelperSrbStatus.GetSDCTypeChangeMessage, 
                        String.Format("Nedostupnost {0}-PFR-a",FiscalHelperSrbStatus.GetSDCTypeFlag())))
                    {
                        messageReceivedDisplay.DisplayType = MessageReceivedDisplayType.Unknown;
                    }                    
                }
                else
                {
                    // Any non-Info type other than Dialog is shown as an alert.
                    MessageAlert.Show(this, messageReceivedDisplay.Message);
                }
                return;
            }
            // Info messages do not interrupt the cashier; they only update the online
            // fiscalization tag.
            this.shortcutsMaster.DisplayTag(DisplayTagType.FiscalizationOnLineInfo, messageReceivedDisplay.Message);
        }

        /// <summary>
        /// Imports a basket through the Wpos dialog, registers it on the server, takes a zero
        /// deposit, runs payment, and closes the bill. Failures after registration undo the server
        /// basket when Ptr2 is positive.
        /// </summary>
        public void Wpos()
        {
            // An active loyalty card is not supported here, so it is deactivated and reversed on
            // the current receipt, and the loyalty button goes back to its choice modifier.
            if (receiptModifiersManager.IsActive)
            {
                MessageAlert.Show(this, "LOYALTY KARTICA BIĆE ODJAVLJENA, OPCIJA NIJE PODRŽANA!", Graphics.Colors.Black, SystemColors.Control, Graphics.Colors.GrayLight, Graphics.Colors.Yellow);
                DeactivateLoyalty();
                ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);
                buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
            }

            Wpos wpos = new Wpos(host);

            GenericDocumentChoice choice = null;
            // The document choice dialog appears only when the sector has two or more alpha codes.
            // Cancelling it aborts the import, and with zero or one code DocumentId stays null.
            if (host.User.Point.Sector.ImportWposDocumentAlphaCodes != null &&
                host.User.Point.Sector.ImportWposDocumentAlphaCodes.Count > 1)
            {
                choice = new GenericDocumentChoice(456, host.User.Point.Sector.ImportWposDocumentAlphaCodes);
                choice.ShowDialog();
                if (choice.Result != Albeno.Pos.Devices.ThreeStateResultType.Ok)
                    return;
            }
            wpos.DocumentId = choice != null && !string.IsNullOrEmpty(choice.SelectedCode) ? choice.SelectedCode : null;

            if (DialogResult.OK == wpos.ShowDialog(this))
            {
                BasketWpos basketWpos = wpos.Basket;
                Draft draft = basketWpos.Draft();

                // Baskets of up to 250 items are accepted; 251 or more are refused with a message.
                if (draft.Items.Count <= 250)
                {
                    this.Refresh();
                    Wait wait = Wait.Show(Strings.List[231]);

                    Deposit deposit = new Deposit();
                    // The basket is registered on the server and a zero deposit is taken from the
                    // fiscal device before payment. Both must succeed, and the server call is
                    // undone when the deposit fails.
                    Errors error = host.Server.BasketWpos(basketWpos, (int)host.User.Point.Sector.Unit.Ptr, (int)host.User.Point.Sector.Ptr, host.Wpos.Sector, host.User.Point.Sector.Unit.Year, host.User.Ptr);
                    // Both calls run before either result is checked, so the deposit is taken even
                    // when the server call returned an error.
                    Errors errorDeposit = fiscal.Deposit(deposit, 0);

                    wait.Close();

                    if (error == null)
                    {
                        if (errorDeposit == null)
                        {
                            // The line is the label followed by the item count left-aligned in 10
                            // characters and the total right-aligned in 10. A count of 3 becomes
                            // "3" followed by nine spaces.
                            fiscal.Display(String.Format("{0}{1,-10}{2,10}", Strings.List[118], draft.Items.Count.ToString(Digits.Local), draft.Items.Total.ToString("N2", Digits.LocalFull)));
                            secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                            IList<IReceiptModifier> receiptModifiers = new List<IReceiptModifier>();

                            IReceiptModifier receiptModifierDriver = null;
                            // Only the first SuperCard redemption modifier is used, and every
                            // other modifier is skipped.
                            foreach (IReceiptModifier receiptModifier in receiptModifiersManager.GetModifiers)
                            {
                                if (receiptModifier.Discount != DiscountType.SuperCardRedemption)
                                    continue;
                                receiptModifierDriver = receiptModifier;
                                break;
                            }
                            if (receiptModifierDriver != null)
                            {
                                receiptModifiers.Clear();
                                // When the fiscal device reports NoDiscountRedemptionIfAny, a
                                // report modifier is added ahead of the redemption modifier.
                                if (this.fiscal.FiscalItemDiscountDisplay == FiscalItemDiscountDisplay.NoDiscountRedemptionIfAny)
                                    receiptModifiers.Add(new WPosDiscountReportReceiptModifier());
                                receiptModifiers.Add(receiptModifierDriver);
                                receiptModifiersManager.ModifyReceipt(receiptModifiers, BillClosingType.Normal, receiptsMaster.Receipt);

                                // Each imported item is flagged so that the draft modifier may
                                // discount external items; the flags are set before ModifyDraft
                                // runs.
                                foreach (DraftItem draftItem in draft.Items)
                                    draftItem.AllowDiscountOnExternalItem = true;
                                receiptModifiersManager.ModifyDraft(receiptModifiers, BillClosingType.Normal, draft);
                            }

                            Paids paids = new Paids(host, posTerminal, fiscal, draft.Items.Total, deposit, fiscal.PaidBorder, fiscal.PaidHeader, receiptModifiersManager.IsActive, GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(basketWpos, host.User.Point.StaticItems.GetInteger(StaticItemType.PaymentAdditionalUI)), backsReturnedGoods, new PaymentImplemeterFactory().Create(this.host.User.Point.Sector.PaymentTaxFree, draft, this.partnerProxy));
                            // While the payment dialog is open, input goes to it and the QR reader
                            // is enabled. Both are restored after the modal dialog returns.
                            buffer = paids;
                            SetReaderQR(true);
                            paids.Start(null);
                            paids.ShowDialog(this);
                            buffer = this;
                            SetReaderQR(false);

                            // A non-null result means payment was completed; a null result takes
                            // the reverse path below.
                            if (paids.Result != null)
                            {
                                wait = Wait.Show(Strings.List[230]);

                                draft.Payments = paids.Result;                                
                                // The EFT slip is printed as the customer copy before the bill is
                                // closed.
                                EftPaymentPrintSlip.Print(draft.Payments, fiscal, (int)PrinterNumber.CustomerCopy);

                                // Returned goods from payment are kept in the form field and on
                                // the draft, so a later payment starts from them.
                                backsReturnedGoods = paids.ReturnedGoods;
                                draft.BacksReturnedGoods = backsReturnedGoods;

                                bool stateChanged = false;
                                // CloseBillWpos returns 0 on success. It can set stateChanged,
                                // which decides below between resetting the draft and closing the
                                // form.
                                int result = CloseBillWpos(draft, basketWpos, ref stateChanged);

                                // On success the draft is recorded, the transaction is set, and
                                // the controls are reset.
                                if (result == 0)
                                {
                                    OnDraft(draft);
                                    OnSetTransaction(draft);
                                    ResetControls();
                                    wait.Close();
                                    return;
                                }
                                else
                                {
                                    wait.Close();
                                    if (basketWpos.Ptr2 > 0)
                                        host.Server.BasketWpos(basketWpos.Ptr2, (int)host.User.Point.Sector.Unit.Ptr);
                                    // The message index is the absolute value of result: -5 and 5
                                    // both select entry 5. Result 349 also offers a device reset
                                    // prompt.
                                    Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[-result < 0 ? result : -result]);
                                    // Only negative results are logged, with the "ptr-wpos" tag.
                                    if (result < 0)
                                        Logs(draft, "ptr-wpos");
                                    // Oldstyle job for reboot device.
                                    if (result == 349 && Permit.Show(this, Strings.List[340], Strings.List[341]))
                                        ResetControls();
                                    // When the state changed, the draft is reset. Otherwise a
                                    // negative result closes the form, and a positive one leaves
                                    // it as is.
                                    if (stateChanged == true)
                                        OnDraftReset();
                                    else if (result < 0)
                                        Close();
                                }
                            }
                            else // reverse receipt 
                            {
                                // For a cancelled payment, a one-item receipt is built so the
                                // SuperCard modifier can be reversed. Then the displays are
                                // cleared and the server basket is undone.
                                Receipt receipt = new Receipt();
                                receipt.Items.Add(new ReceiptItem(this.fiscal));
                                if (receiptModifierDriver != null)
                                {
                                    receiptModifiers.Clear();
                                    receiptModifiers.Add(receiptModifierDriver);
                                    receiptModifiersManager.ReverseReceipt(receiptModifiers, receipt);
                                }

                                // Forty spaces blank the fiscal device's display line.
                                fiscal.Display(new string(' ', 40)); secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                                if (basketWpos.Ptr2 > 0)
                                    host.Server.BasketWpos(basketWpos.Ptr2, (int)host.User.Point.Sector.Unit.Ptr);
                            }
                        }
                        else
                        {
                            // When the deposit failed, the server basket is undone before the
                            // message is shown.
                            if (basketWpos.Ptr2 > 0)
                                host.Server.BasketWpos(basketWpos.Ptr2, (int)host.User.Point.Sector.Unit.Ptr);
                            Message.Show(this, Strings.List[0], Strings.List[227], Strings.List[32]);
                        }
                    }
                    else
                    {
                        // A server registration error is shown with its own message.
                        Message.Show(this, Strings.List[2], Strings.List[229], error.Message);
                    }
                }
                else
                {
                    Message.Show(this, Strings.List[2], Strings.List[227], Strings.List[139]);
                }
            }
        }

        /// <summary>
        /// Imports a basket through the Spos dialog and pays it with the same 250-item limit and
        /// zero deposit as Wpos. It makes no server registration call, no loyalty check and no undo
        /// on failure.
        /// </summary>
        public void Spos()
        {
            Spos spos = new Spos(host);

            if (DialogResult.OK == spos.ShowDialog(this))
            {
                BasketSpos basketSpos = spos.Basket;
                Draft draft = basketSpos.Draft();

                if (draft.Items.Count <= 250)
                {
                    this.Refresh();
                    Wait wait = Wait.Show(Strings.List[231]);

                    Deposit deposit = new Deposit();
                    // The zero deposit must succeed before any payment is collected.
                    Errors errorDeposit = fiscal.Deposit(deposit, 0);

                    wait.Close();

                    if (errorDeposit == null)
                    {
                        PaymentCollection payments = null;

                        // A partner-paid basket skips the payment dialog and becomes one payment
                        // of the full total for the sector partner, marked with the basket's
                        // partner pointer.
                        if (basketSpos.PaidPartner)
                        {
                            if (host.User.Point.Sector.Partner != null)
                            {
                                payments = new PaymentCollection();
                                Payment payment = new Payment(host.User.Point.Sector.Partner.Id, draft.Items.Total, host.User.Point.Sector.Partner.Fiscal);
                                payment.Partner = basketSpos.PartnerPtr;
                                payments.Add(payment);
                            }
                            else// reverse no proper partner
                            {
                                // With no sector partner configured the import stops here, after
                                // the deposit has already been taken.
                                Message.Show(this, Strings.List[0], Strings.List[227], Strings.List[395]);
                                return;
                            }
                        }
                        else
                        {
                            fiscal.Display(String.Format("{0}{1,-10}{2,10}", Strings.List[118], draft.Items.Count.ToString(Digits.Local), draft.Items.Total.ToString("N2", Digits.LocalFull)));
                            secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                            // Cash-paid baskets use the same payment dialog as Wpos, with the same
                            // input redirection and QR reader handling.
                            Paids paids = new Paids(host, posTerminal, fiscal, draft.Items.Total, deposit, fiscal.PaidBorder, fiscal.PaidHeader, receiptModifiersManager.IsActive, GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(draft, host.User.Point.StaticItems.GetInteger(StaticItemType.PaymentAdditionalUI)), backsReturnedGoods, new PaymentImplemeterFactory().Create(this.host.User.Point.Sector.PaymentTaxFree, draft, this.partnerProxy));
                            buffer = paids;
                            SetReaderQR(true);
                            paids.Start(null);
                            paids.ShowDialog(this);
                            buffer = this;
                            SetReaderQR(false);

                            if (paids.Result != null)
                            {
                                payments = paids.Result;
                            }
                            else
                            {
                                // Cancelling payment only clears the displays. payments stays
                                // null, so the close step below is skipped.
                                fiscal.Display(new string(' ', 40)); secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                            }
                        }

                        // The bill is closed only when there is at least one payment; an empty
                        // collection is treated like a cancelled payment.
                        if (payments != null && payments.Count > 0)
                        {
                            wait = Wait.Show(Strings.List[230]);

                            draft.Payments = payments;                                

                            bool stateChanged = false;
                            // CloseBillSpos follows the same return-code rules as CloseBillWpos.
                            int result = CloseBillSpos(draft, basketSpos, ref stateChanged);

                            if (result == 0)
                            {
                                // Unlike Wpos, success here does not call OnSetTransaction.
                                OnDraft(draft);
                                ResetControls();
                                wait.Close();
                                return;
                            }
                            else
                            {
                                wait.Close();
                                // The same absolute-value index rule and 349 prompt apply.
                                // Negative results are logged with the "ptr-spos" tag.
                                Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[-result < 0 ? result : -result]);
                                if (result < 0)
                                    Logs(draft, "ptr-spos");
                                // Oldstyle job for reboot device.
                                if (result == 349 && Permit.Show(this, Strings.List[340], Strings.List[341]))
                                    ResetControls();
                                // stateChanged resets the draft. Otherwise a negative result
                                // closes the form.
                                if (stateChanged == true)
                                    OnDraftReset();
                                else if (result < 0)
                                    Close();
                            }
                        }
                    }
                    else
                    {
                        // A failed deposit ends the import with a message, and no payment is
                        // collected.
                        Message.Show(this, Strings.List[0], Strings.List[227], Strings.List[32]);
                    }
                }
                else
                {
                    // Baskets over 250 items are refused, as in Wpos.
                    Message.Show(this, Strings.List[2], Strings.List[227], Strings.List[139]);
                }
            }
        }
    }
}
