/*
 * Loads the setup file and database settings into the Master form at startup and writes them back
 * on save. Start calls OnStart, which reads the setup through posConfigurationManager and the XML
 * file. It fills controls through data bindings and the per-section OnStart helpers, then connects
 * the Pos and Agent configuration managers. OnWriter runs the EpSignal, SCO and EFT checks, saves
 * the setup and initializes both database domains. Most helpers report a bad value by throwing,
 * and the catch blocks in OnStart and OnWriter turn that into a message or a false result. Request
 * runs a single replicator agent task on demand.
 */
using System;
using System.Data;
using System.Xml;
using System.Resources;
using System.Windows.Forms;

using Albeno.Pos.Configuration;



using System.ServiceProcess;
using Albeno.Pos.Configurator.Configurations;
using Albeno.Pos.Configurator.Hosts;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal partial class Master : Form
    {
        /// <summary>
        /// Returns true only when a configuration is bound and both configuration managers are
        /// connected. When the setup file exists, posConfigurationManager.Get() supplies the typed
        /// configuration. The same file is also loaded as XML so that the licenser attribute and
        /// the raw server element can be read. A section helper that throws on an out-of-range port
        /// ends up in the general catch at the bottom and makes startup fail.
        /// </summary>
        private bool OnStart()
        {
            try
            {
                // albeno enables the server logon, company code and touch controls, which the
                // designer leaves disabled otherwise.
                if (albeno)
                {
                    labelServerLogon.Enabled = comboServerLogon.Enabled = true;
                    labelServerCompanyCode.Enabled = numericServerCompanyCode.Enabled = true;

                    comboTouch.Enabled = labelTouch.Enabled = true;
                }

                // BaseDirectory ends with a directory separator, so plain concatenation yields a
                // full path to the setup file next to the executable.
                string path = AppDomain.CurrentDomain.BaseDirectory + "Albeno.Pos.setup";

                if (System.IO.File.Exists(path) == true)
                {
                    // Get() runs before the XML load, so a setup it cannot use raises
                    // MissingPosConfigurationException or
                    // PosConfigurationInvalidFileFormatException before any control is touched.
                    posConfiguration = posConfigurationManager.Get();
                    XmlDocument xmlDoc = new XmlDocument();

                    xmlDoc.Load(path);

                    if (xmlDoc.DocumentElement != null)
                    {
                        BindConfiguration();

                        // licenser stays at its previous value when the root element has no such
                        // attribute; the stored value is trimmed of surrounding whitespace.
                        if (xmlDoc.DocumentElement.HasAttribute("licenser") == true)
                        {
                            licenser = xmlDoc.DocumentElement.Attributes["licenser"].Value.Trim();
                        }

                        // When a section is absent its controls are hidden rather than disabled,
                        // so the form only shows devices the setup declares.
                        if (posConfiguration.Eft != null)
                        {
                            OnStartEft(posConfiguration.Eft);
                        }
                        else
                        {
                            labelEftModel.Visible = comboEftModel.Visible = false;
                            labelEftPort.Visible = comboEftPort.Visible = false;
                            checkEftInstallments.Visible = false;
                            checkEftLanCommunication.Visible = false;
                            labelEftPrintFlag.Visible = comboEftPrintFlag.Visible = false;
                            labelEftLoginRepeat.Visible = numericEftLoginRepeat.Visible = false;
                            labelEftTransactionTimeout.Visible = numericEftTransactionTimeout.Visible = false;
                        }
                        if (posConfiguration.InternalCards != null)
                        {
                            checkCards.Checked = true;
                        }

                        if (posConfiguration.ReaderPrimary != null)
                        {
                            OnStartReaderPrimary();
                        }

                        if (posConfiguration.ReaderSecondary != null)
                        {
                            OnStartReaderSecondary();
                        }

                        if (posConfiguration.ReaderQR != null)
                        {
                            OnStartReaderQR();
                        }

                        if (posConfiguration.Scale != null)
                        {
                            OnStartScales();
                        }

                        if (posConfiguration.CheckoutScale != null)
                        {
                            OnStartCheckoutScales();
                        }

                        // The model combos are reset to their first entry on every load, whatever
                        // model the setup holds.
                        comboScalesModel.SelectedIndex = 0;
                        comboCheckoutScalesModel.SelectedIndex = 0;

                        if (posConfiguration.Winservice != null)
                        {
                            OnStartWinService(posConfiguration.Winservice);
                        }
                        else
                        {
                            labelServiceHost.Visible = textServiceHost.Visible = buttonWinService.Visible = false;
                            labelServicePort.Visible = textServicePort.Visible = false;
                        }

                        if (posConfiguration.LocalPathStarter != null)
                        {
                            textLocalPathExeption.Text = posConfiguration.LocalPathStarter.Path;
                        }

                        // An empty SCO model is replaced with a fixed default name before the SCO
                        // controls are filled, so OnStartSCO never sees an empty model.
                        if (posConfiguration.Sco != null)
                        {
                            try
                            {
                                if (string.IsNullOrEmpty(posConfiguration.Sco.ScoModel))
                                    posConfiguration.Sco.ScoModel = "TOSHIBA";
                            }
                            catch { }

                            OnStartSCO(posConfiguration.Sco);
                        }
                        else
                        {
                            lbPortScoMain.Visible = tbPortScoMain.Visible = false;
                            lbPortScoCancel.Visible = tbPortScoCancel.Visible = false;
                            lbPortScoPosEvents.Visible = tbPortScoPosEvents.Visible = false;
                            lbPortScoCancelPosEvents.Visible = tbPortScoCancelPosEvents.Visible = false;
                            lbScoPassword.Visible = lbScoPasswordInfo.Visible = tbScoPassword.Visible = false;
                            lbScoModel.Visible = comboReaderScoModel.Visible = false;

                        }

                        // The cast yields null when the root has no server child; OnStartServer
                        // passes this element straight on to OnStartServerAgent.
                        XmlElement serverElement = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("server");

                        // OnStartServer only runs when the setup has a server section. Its false
                        // result aborts startup, but in practice it reports bad values by
                        // throwing.
                        if ((posConfiguration.Server != null) && (!OnStartServer(serverElement)))
                        {
                            return false;
                        }

                        // The else-if chain makes the POS variants exclusive on screen: Kpos wins
                        // over Wpos, and Wpos over Spos, even if the setup carries more than one.
                        if (posConfiguration.Kpos != null)
                        {
                            OnStartKpos();
                        }
                        else if (posConfiguration.Wpos != null)
                        {
                            OnStartWpos();
                        }
                        else if (posConfiguration.Spos != null)
                        {
                            OnStartSpos();
                        }


                        // GetConnectionString reads checkExpress, which BindConfiguration has
                        // already set from the setup, so the Express choice stored in the file
                        // picks the database here.
                        try
                        {
                            string connectionString = GetConnectionString();

                            posSystemConfigurationManager = new ConfigurationManagerFactory(connectionString).Create(ConfigurationDomainType.Pos);
                            agentSystemConfigurationManager = new ConfigurationManagerFactory(connectionString).Create(ConfigurationDomainType.Agent);
                        }
                        catch (ConfigurationException exception)
                        {
                            Logger.Log.Error("Couldn't initialize configuration manager.", exception);

                            MessageBox.Show(this, "No Database", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                            // If connecting fails, the user picks a database instead; cancelling
                            // that dialog aborts startup. ChooseDatabase replaces both managers on
                            // success.
                            if (ChooseDatabase() == false)
                            {
                                return false;
                            }
                        }

                        Albeno.Pos.Configurator.Hosts.Host host = new Albeno.Pos.Configurator.Hosts.Host(posConfiguration);
                        CompanyData companyData = new CompanyData();

                        // A non-null Errors result means the company data could not be read for
                        // this POS number, and startup stops. The message text comes from Strings
                        // before it is initialized for the company's language.
                        Errors HostError = host.GetCompanyData(posConfiguration.PosNumber, companyData);
                        if (HostError != null)
                        {
                            MessageBox.Show(this, Strings.List[18], Strings.List[0], MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                            return false;
                        }

                        // The strings and digit formats are switched to the company's language
                        // only after company data has loaded. Anything shown from here on uses
                        // that language.
                        Strings.Initialize(companyData.LanguageId);

                        Albeno.Pos.Configurator.Formats.Digits.Initialize(companyData.LanguageId);

                        //Added for EFT TID.
                        string TID = posSystemConfigurationManager.GetString("eft.TID");

                        // The terminal ID text box keeps its designer value when the Pos domain
                        // has no eft.TID entry or an empty one.
                        if (string.IsNullOrEmpty(TID) == false)
                        {
                            this.textEftTID.Text = TID;
                        }
                        // additionalConfigManager wraps the Pos domain manager. The button colour
                        // reflects its state for an unauthenticated (None) login.
                        additionalConfigManager = new AdditionalConfiguratorManager(posSystemConfigurationManager);
                        
                        btnAdditionalConfiguration.BackColor = additionalConfigManager.OnBackColor(AuthorizationLoginType.None);

                        return true;
                    }

                    // A setup file with no root element is treated as a failed start with no
                    // message.
                    return false;
                }
                ////////no configuration file
                posConfiguration = posConfigurationManager.Create();

                // Without a setup file, a freshly created configuration is bound so the user can
                // fill the form from defaults.
                BindConfiguration();

                comboScalesModel.SelectedIndex = 0;
                
                // When no setup file exists, startup succeeds only if the user then picks a
                // database; otherwise control falls through to the final return false.
                MessageBox.Show(this, "No Setup", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                if (ChooseDatabase() == true)
                {
                    return true;
                }
            }
            catch (MissingPosConfigurationException)
            {
                // Same recovery as the no-file branch: a missing configuration inside an existing
                // file is replaced by a new one and the user must choose a database.
                posConfiguration = posConfigurationManager.Create();

                BindConfiguration();

                comboScalesModel.SelectedIndex = 0;

                MessageBox.Show(this, "No Setup", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                if (ChooseDatabase() == true)
                {
                    return true;
                }
            }
            catch (PosConfigurationInvalidFileFormatException exception)
            {
                // An unreadable setup file is logged and reported, and startup fails without
                // offering a fresh configuration.
                Logger.Log.Error("Invalid setup file format has been detected.", exception);

                MessageBox.Show(this, "Setup Error", "Invalid setup file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                // This also catches the plain exceptions thrown by the OnStart helpers for
                // out-of-range ports, server types and company codes.
                Logger.Log.Error("Setup error has been detected.", ex);

                MessageBox.Show(this, "Setup Error", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Reached after either error catch, or when the user cancels ChooseDatabase in the
            // no-setup paths.
            return false;
        }

        /// <summary>
        /// Binds controls to posConfiguration and shows only the printer controls that match the
        /// interfaces the printer configuration implements. Adding a second binding for the same
        /// control property throws, so this must run once per form; each OnStart path calls it
        /// once. The Binding objects kept in fields let other code reach the printer bindings
        /// later.
        /// </summary>
        private void BindConfiguration()
        {
            // OnPropertyChanged pushes the value into PosNumber as soon as the control changes,
            // not only when the control is validated.
            numericPtr.DataBindings.Add("Value", posConfiguration, "PosNumber", false, DataSourceUpdateMode.OnPropertyChanged);

            BindComboBox(comboTouch, PosModeBindableItem.List(), "Mode");

            BindComboBox(comboKbshut, ShutdownBindableItem.List(), "Shutdown");
            BindComboBox(comboSessoff, SessionCloseBindableItem.List(), "SessionClose");
            BindComboBox(comboSplit, SplitBindableItem.List(), "Split");

            // Goes through SetExpressChecked so that loading the stored value does not fire the
            // checkbox's change handler.
            SetExpressChecked(posConfiguration.LocalDatabaseExpress);

            // The quantity/amount barcode setting is copied by hand rather than bound; OnWriter
            // converts the checkbox back into the enum on save.
            checkQuantityWeightBarcode.Checked = posConfiguration.QuantityWeightBarcodes == QuantityWeightBarcodeType.Quantity;

            checkReprint.DataBindings.Add("Checked", posConfiguration, "ReprintDisplay");
            cbSecondaryDisplay.DataBindings.Add("Checked", posConfiguration, "SecondaryDisplay");

            // All printer-specific controls start hidden; each interface check below shows only
            // the ones its printer type uses.
            labelPrinterPort.Visible = comboPrinterPort.Visible = buttonPrinter.Visible = false;
            labelPrinterPath.Visible = textPrinterPath.Visible = checkPrinterDisplay.Visible = labelDisplayPort.Visible = comboDisplayPort.Visible = false;

            //Added for OnlineFiscalization
            labelFiscalizationServicePath.Visible = textFiscalizationServicePath.Visible = false;

            labelProtocolType.Visible = comboProtocolType.Visible = false;
            checkTraining.Visible = false;
            btnAdditionalConfiguration.Visible = false;

            // printerBinding is true only while the printer model combo is being bound, so code
            // that reads the flag can tell changes caused by binding apart from user changes.
            printerBinding = true;
            BindComboBox(comboPrinterModel, PrinterModelBindableItem.List(), posConfiguration.Printer, "Name");
            printerBinding = false;

            checkPrinterDisplay.Checked = false;

            // The three interface checks are independent ifs, so a printer configuration
            // implementing more than one shows the union of their controls.
            if (posConfiguration.Printer is IFiscalPrinterConfiguration)
            {
                // The combo index is compared with the numeric value of
                // PrinterBrandType.OpenDrawer, so this relies on the model list being in enum
                // order. When the selected index equals that value, the port controls stay hidden.
                labelPrinterPort.Visible = comboPrinterPort.Visible = buttonPrinter.Visible = (comboPrinterModel.SelectedIndex != (int)Albeno.Pos.Configuration.PrinterBrandType.OpenDrawer);

                printerPortBinding = BindComboBox(comboPrinterPort, PortBindableItem.List(), posConfiguration.Printer, "Port");

                //SPECIAL FOR FISKAL PRINTER SYNCOM - FP600
                if (posConfiguration.Printer.Name.ToLower() == "fp600")
                {
                    // The name test lowercases the configured name, so any casing of that one
                    // model enables the baud-rate list built for it.
                    labelPrinterBaudRate.Visible = comboPrinterBaudRate.Visible = true;
                    comboPrinterBaudRateBinding = BindComboBox(comboPrinterBaudRate, FiscalBaudRatetBindableItem.List("fp600"), posConfiguration.Printer, "BaudRate");
                }
            }

            // A thermal printer uses a path instead of a port; the display checkbox is ticked only
            // when the configuration carries a Display object.
            if (posConfiguration.Printer is IThermalPrinterConfiguration)
            {
                labelPrinterPath.Visible = textPrinterPath.Visible = buttonPrinter.Visible = checkPrinterDisplay.Visible = true;

                checkPrinterDisplay.Checked = (((IThermalPrinterConfiguration)posConfiguration.Printer).Display != null);

                printerPathBinding = textPrinterPath.DataBindings.Add("Text", posConfiguration.Printer, "Path");

                // The fiscalization service path is shown and bound only when
                // printerOnLineFiscalize accepts this printer configuration.
                if (printerOnLineFiscalize.Validated(posConfiguration.Printer) == true)
                {
                    labelFiscalizationServicePath.Visible = textFiscalizationServicePath.Visible = true;

                    printerFiskalizationServiceBinding = textFiscalizationServicePath.DataBindings.Add("Text", posConfiguration.Printer, "FiskalizationService");
                }
            }

            // A serial thermal printer shows the port, baud rate and additional-configuration
            // controls. Its fiscalization path is bound whenever this branch runs, and the thermal
            // branch may have bound it already.
            if (posConfiguration.Printer is IThermalPrinterSerialConfiguration)
            {
                labelPrinterPort.Visible = comboPrinterPort.Visible = buttonPrinter.Visible = btnAdditionalConfiguration.Visible = true;

                labelPrinterBaudRate.Visible = comboPrinterBaudRate.Visible = true;

                // The baud-rate combo is bound at most once. If the fiscal branch already bound it
                // with its own list, that list is kept.
                if (comboPrinterBaudRateBinding == null)
                {
                    comboPrinterBaudRateBinding = BindComboBox(comboPrinterBaudRate, FiscalBaudRatetBindableItem.List("TMSRB"), posConfiguration.Printer, "BaudRate");
                }
                
                buttonPrinter.Visible = checkPrinterDisplay.Visible = true;

                checkPrinterDisplay.Checked = (((IThermalPrinterSerialConfiguration)posConfiguration.Printer).Display != null);


                // The same Text property may already have a binding from the thermal branch above;
                // DataBindings.Add throws in that case, and OnStart reports it as a setup error.
                labelFiscalizationServicePath.Visible = textFiscalizationServicePath.Visible = true;
                printerFiskalizationServiceBinding = textFiscalizationServicePath.DataBindings.Add("Text", posConfiguration.Printer, "FiskalizationService");
                

                // Protocol type, training mode and paper size each appear only when
                // printerOnLineFiscalize accepts the matching capability for this printer.
                if (printerOnLineFiscalize.ValidatedFiscalizationType(posConfiguration.Printer) == true)
                {
                    labelProtocolType.Visible = comboProtocolType.Visible = true;
                    comboProtocolTypeBinding = BindComboBox(comboProtocolType, ProtocolTypeBindableItem.List(), posConfiguration.Printer, "ProtocolType");
                }

                // Training mode is stored as an integer; only the value 1 ticks the checkbox.
                if (printerOnLineFiscalize.ValidatedTrainingMode(posConfiguration.Printer) == true)
                {
                    checkTraining.Visible = true;
                    checkTraining.Checked = (((IThermalPrinterSerialConfiguration)posConfiguration.Printer).TrainingMode == 1);
                }


                // Paper width is bound like the other combos, with SelectedValue tied to the
                // printer's PaperWidth property.
                if (printerOnLineFiscalize.ValidatedPaperSize(posConfiguration.Printer) == true)
                {
                    labelPaperSize.Visible = comboPaperSize.Visible = true;
                    comboPaperSizeBinding = BindComboBox(comboPaperSize, ThermalPrinterPaperWidthBindableItem.List(), posConfiguration.Printer, "PaperWidth");
                }

            }



        }

        /// <summary>
        /// Binds a combo to a property of posConfiguration itself, rather than of a nested object
        /// such as the printer.
        /// </summary>
        private Binding BindComboBox(ComboBox combo, object dataSource, string configurationPropertyName)
        {
            return BindComboBox(combo, dataSource, posConfiguration, configurationPropertyName);
        }

        /// <summary>
        /// Each item in dataSource must expose Name for display and Value for the bound value.
        /// SelectedValue is then two-way bound to the named property of bindingObject. The returned
        /// Binding lets callers keep a handle on it.
        /// </summary>
        private Binding BindComboBox(ComboBox combo, object dataSource, object bindingObject, string configurationPropertyName)
        {
            // DisplayMember and ValueMember are set before DataSource, so the list is built using
            // these members.
            combo.DisplayMember = "Name";
            combo.ValueMember = "Value";
            combo.DataSource = dataSource;

            return combo.DataBindings.Add("SelectedValue", bindingObject, configurationPropertyName);
        }

        /// <summary>
        /// Sets the Express checkbox without running checkExpress_CheckedChanged, so only user
        /// clicks trigger that handler.
        /// </summary>
        public void SetExpressChecked(bool value)
        {
            // The handler is detached for exactly one assignment and reattached right after.
            // Without this, loading the value would act as a user change.
            checkExpress.CheckedChanged -= checkExpress_CheckedChanged;
            checkExpress.Checked = value;
            checkExpress.CheckedChanged += checkExpress_CheckedChanged;
        }

        /// <summary>
        /// Asks the user for a database. On OK it rebuilds both configuration managers from the
        /// chosen connection string and records the Express choice in the checkbox and in
        /// posConfiguration. It returns false on any other dialog result and leaves the managers
        /// unchanged.
        /// </summary>
        private bool ChooseDatabase()
        {
            DatabaseChoice choice = new DatabaseChoice();
            choice.ShowDialog();

            if (DialogResult.OK == choice.DialogResult)
            {
                // The checkbox and LocalDatabaseExpress are both updated, so a later
                // GetConnectionString or save agrees with the database actually chosen.
                SetExpressChecked(choice.Selected.ConnectionType == DatabaseConnectionType.Express);

                string connectionString = choice.Selected.ConnectionString;

                posSystemConfigurationManager = new ConfigurationManagerFactory(connectionString).Create(ConfigurationDomainType.Pos);
                agentSystemConfigurationManager = new ConfigurationManagerFactory(connectionString).Create(ConfigurationDomainType.Agent);

                posConfiguration.LocalDatabaseExpress = choice.Selected.ConnectionType == DatabaseConnectionType.Express;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the connection string purely from the checkExpress state: the default server, or
        /// the local sqlexpress instance when the box is ticked. It makes no connection.
        /// </summary>
        private string GetConnectionString()
        {
            Logger.Log.Info("Getting connection string.");

            string connectionString = "data source=(local);initial catalog=galromex_pos;user id=<db-user>;password=<db-password>";

            if (checkExpress.Checked == true)
            {
                connectionString = "data source=.\\sqlexpress;initial catalog=galromex_pos;user id=<db-user>;password=<db-password>";
            }

            // The string is logged only at debug level, and then with its password replaced
            // through SqlConnectionStringBuilder.
            if (Logger.Log.IsDebugEnabled == true)
            {
                System.Data.SqlClient.SqlConnectionStringBuilder logBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
                logBuilder.Password = "*****";
                Logger.Log.DebugFormat("Returning connection string {0}", logBuilder.ConnectionString);
            }
            
            return connectionString;
        }

        //ADDED FOR SELF CHECKOUT
        private bool OnStartSCO(ISCOConfiguration configuration)
        {
            // Called only when the setup has an SCO section, so the SCO checkbox mirrors its
            // presence.
            checkSCO.Checked = true;

            string ErrMsg = string.Empty;

            // The four port numbers are copied into text boxes as plain text; CheckScoOnSave later
            // parses them back with int.Parse.
            this.tbPortScoMain.Text = configuration.PortScoMain.ToString();
            this.tbPortScoCancel.Text = configuration.PortScoCancel.ToString();
            this.tbPortScoPosEvents.Text = configuration.PortScoPosEvents.ToString();
            this.tbPortScoCancelPosEvents.Text = configuration.PortScoCancelPosEvents.ToString();

            

            // The model combo is set to the value of the first item in
            // ScoModelBindableItem.List(), not to configuration.ScoModel.
            this.comboReaderScoModel.SelectedValue = ((ScoModelBindableItem)ScoModelBindableItem.List()[0]).Value;

            // Each port must lie in 1..65095. For example, a main port of 0 or 70000 adds the main
            // port label to the message.
            if (configuration.PortScoMain < 1 || configuration.PortScoMain > 65095)
            {
                ErrMsg = ErrMsg + this.lbPortScoMain.Text + "\n";
            }

            // The optional ports are checked only if their text boxes are visible. The main port
            // is always checked.
            if (tbPortScoCancel.Visible == true)
            {
                if (configuration.PortScoCancel < 1 || configuration.PortScoCancel > 65095)
                {
                    ErrMsg = ErrMsg + this.lbPortScoCancel.Text + "\n";
                }
            }

            if (tbPortScoPosEvents.Visible == true)
            {
                if (configuration.PortScoPosEvents < 1 || configuration.PortScoPosEvents > 65095)
                {
                    ErrMsg = ErrMsg + this.lbPortScoPosEvents.Text + "\n";
                }
            }
            if (tbPortScoCancelPosEvents.Visible == true)
            {
                if (configuration.PortScoCancelPosEvents < 1 || configuration.PortScoCancelPosEvents > 65095)
                {
                    ErrMsg = ErrMsg + this.lbPortScoCancelPosEvents.Text + "\n";
                }
            }

            // Bad ports only produce a warning at load time. The method still returns true, and
            // startup goes on.
            if (ErrMsg.Length > 0)
            {
                MessageBox.Show("Invalid port configuration (SCO)\n\n" + ErrMsg);
            }


            return true;
        }

        /// <summary>
        /// Validates the EpSignal section before saving. Any numeric field that is missing,
        /// non-numeric or zero is treated as unset, and so is any empty string field. Every unset
        /// field name is collected into one message. It returns false after showing the message,
        /// and true when all fields are set or there is no EpSignal section.
        /// </summary>
        private Boolean CheckEpSignalOnSave()
        {
            if (this.posConfiguration.EpSignal != null)
            {
                
                // Each value starts at 0, and a failed parse also leaves 0, so "abc", an empty
                // string and "0" are all reported the same way. Negative numbers pass.
                int Jezik_Id = 0;
                int Sifra_OJ = 0;
                int BrojKase = 0;
                int Port = 0;
                int Interval_Slanja_Racuna = 0;
                int Interval_Provera_Konekcije = 0;
                int Interval_AgentBackup = 0;
                int TimeOutKonekcije = 0;
                int Sifra_Preduzeca = 0;

                try { TimeOutKonekcije = int.Parse(posConfiguration.EpSignal.TimeOutKonekcije); }
                catch { TimeOutKonekcije = 0; }
                try { Interval_AgentBackup = int.Parse(posConfiguration.EpSignal.Interval_AgentBackup); }
                catch { Interval_AgentBackup = 0; }
                try { Interval_Provera_Konekcije = int.Parse(posConfiguration.EpSignal.Interval_Provera_Konekcije); }
                catch { Interval_Provera_Konekcije = 0; }
                try { Interval_Slanja_Racuna = int.Parse(posConfiguration.EpSignal.Interval_Slanja_Racuna); }
                catch { Interval_Slanja_Racuna = 0; }
                try { Port = int.Parse(posConfiguration.EpSignal.Port); }
                catch { Port = 0; }
                try { Sifra_Preduzeca = int.Parse(posConfiguration.EpSignal.Sifra_Preduzeca); }
                catch { Sifra_Preduzeca = 0; }
                try { Jezik_Id = int.Parse(posConfiguration.EpSignal.Jezik_Id); }
                catch { Jezik_Id = 0; }
                try { Sifra_OJ = int.Parse(posConfiguration.EpSignal.Sifra_OJ); }
                catch { Sifra_OJ = 0; }
                try { BrojKase = int.Parse(posConfiguration.EpSignal.Broj_Kase); }
                catch { BrojKase = 0; }

                // Field names are appended one per line using Environment.NewLine, in check order
                // rather than parse order.
                string ErrMsg = string.Empty;

                if (Sifra_Preduzeca == 0)
                { ErrMsg = ErrMsg + "Sifra_Preduzeca" + System.Environment.NewLine; }

                if (Jezik_Id == 0)
                { ErrMsg = ErrMsg + "Jezik_Id" + System.Environment.NewLine; }

                // The DB_ fields and Ip_Adresa are only tested for null or empty; their content is
                // not validated.
                if (string.IsNullOrEmpty(posConfiguration.EpSignal.DB_Server))
                { ErrMsg = ErrMsg + "DB_Server" + System.Environment.NewLine; }

                if (string.IsNullOrEmpty(posConfiguration.EpSignal.DB_Username))
                { ErrMsg = ErrMsg + "DB_Username" + System.Environment.NewLine; }

                if (string.IsNullOrEmpty(posConfiguration.EpSignal.DB_Password))
                { ErrMsg = ErrMsg + "DB_Password" + System.Environment.NewLine; }

                if (Sifra_OJ == 0)
                { ErrMsg = ErrMsg + "Sifra_OJ" + System.Environment.NewLine; }

                if (BrojKase == 0)
                { ErrMsg = ErrMsg + "Broj_Kase" + System.Environment.NewLine; }

                if (string.IsNullOrEmpty(posConfiguration.EpSignal.Ip_Adresa))
                { ErrMsg = ErrMsg + "Ip_Adresa" + System.Environment.NewLine; }

                if (Port == 0)
                { ErrMsg = ErrMsg + "Port" + System.Environment.NewLine; }

                if (Interval_Slanja_Racuna == 0)
                { ErrMsg = ErrMsg + "Interval_Slanja_Racuna" + System.Environment.NewLine; }

                if (Interval_Provera_Konekcije == 0)
                { ErrMsg = ErrMsg + "Interval_Provera_Konekcije" + System.Environment.NewLine; }

                if (Interval_AgentBackup == 0)
                { ErrMsg = ErrMsg + "Interval_AgentBackup" + System.Environment.NewLine; }

                if (TimeOutKonekcije == 0)
                { ErrMsg = ErrMsg + "TimeOutKonekcije" + System.Environment.NewLine; }

                // A single message lists every bad field at once, and the false result makes
                // OnWriter skip the save.
                if (ErrMsg.Length > 0)
                {
                    System.Windows.Forms.MessageBox.Show("Invalid EpSignal web service configuration:" + System.Environment.NewLine + System.Environment.NewLine + ErrMsg);
                    return false;
                }

            }
            
            return true;
        }
        
        /// <summary>
        /// When there is no EFT section, this always returns true.
        /// </summary>
        private Boolean CheckEftProtocolConfiguration()
        {
            if (this.posConfiguration.Eft != null)
            {
                // The dratetia protocol with PrintFlag "1" shows a message, then throws, so OnWriter
                // returns false.
                if (this.posConfiguration.Eft.Name == "dratetia" && this.posConfiguration.Eft.PrintFlag == "1")
                {
                    System.Windows.Forms.MessageBox.Show("Invalid print flag configuration on DRATETIA (EFT) protocol. Print via POS is NOT supported!");

                    throw new Exception("Invalid print flag configuration on DRATETIA (EFT) protocol. Print via POS is NOT supported!");
                }
            }

            // A failing check never returns false; it throws, and OnWriter's catch turns that into
            // a failed save.
            return true;
        }

        /// <summary>
        /// Runs only when the SCO checkbox is ticked, and it reports failure by throwing rather
        /// than through its return value, which is always true when it returns.
        /// </summary>
        private Boolean CheckScoOnSave()
        {
            Boolean retval = true;

            // When SCO is off, the port text boxes are not read, even if they hold garbage.
            if (checkSCO.Checked == true)
            {
                try
                {
                    string ErrMsg = string.Empty;
                    
                    // int.Parse throws on empty or non-numeric text, and that exception goes
                    // straight to the catch below without showing the port message.
                    if (int.Parse(tbPortScoMain.Text) < 1 || int.Parse(tbPortScoMain.Text) > 65095)
                    {
                        ErrMsg = ErrMsg + this.lbPortScoMain.Text + "\n";
                    }

                    // Visibility gates the optional ports just as in OnStartSCO, so hidden boxes
                    // are never parsed.
                    if (tbPortScoCancel.Visible == true)
                    {
                        if (int.Parse(tbPortScoCancel.Text) < 1 || int.Parse(tbPortScoCancel.Text) > 65095)
                        {
                            ErrMsg = ErrMsg + this.lbPortScoCancel.Text + "\n";
                        }
                    }

                    if (tbPortScoPosEvents.Visible == true)
                    {
                        if (int.Parse(tbPortScoPosEvents.Text) < 1 || int.Parse(tbPortScoPosEvents.Text) > 65095)
                        {
                            ErrMsg = ErrMsg + this.lbPortScoPosEvents.Text + "\n";
                        }
                    }
                    if (tbPortScoCancelPosEvents.Visible == true)
                    {
                        if (int.Parse(tbPortScoCancelPosEvents.Text) < 1 || int.Parse(tbPortScoCancelPosEvents.Text) > 65095)
                        {
                            ErrMsg = ErrMsg + this.lbPortScoCancelPosEvents.Text + "\n";
                        }
                    }

                    // On a range error the user sees the list of bad labels before the exception
                    // is raised.
                    if (ErrMsg.Length > 0)
                    {
                        MessageBox.Show("Invalid port configuration (SCO)\n\n" + ErrMsg);
                        throw new Exception("Invalid port configuration\n" + ErrMsg);
                    }
                    
                }
                catch (Exception)
                {
                    // Every failure, from parsing or from the range check, is replaced by one
                    // exception with a short message, so the logged error does not carry the port
                    // list.
                    throw new Exception("Invalid port configuration");
                }
                
            }

            return retval;
        }

        //ADDED FOR WINSERVICE
        private bool OnStartWinService(IWinServiceConfiguration configuration)
        {
            // Ticks the WinService checkbox. A port below 1 throws, and the general catch in
            // OnStart reports it; there is no upper limit here.
            checkWinservice.Checked = true;

            if (configuration.Port < 1)
            {
                throw new Exception();
            }

            return true;
        }

        //ADDED FOR EFT-POS
        private bool OnStartEft(IEftConfiguration configuration)
        {
            // The EFT port must lie between 1 and PortBindableItem.comPortMaxValue; otherwise the
            // exception makes OnStart fail.
            checkEft.Checked = true;

            if (configuration.Port < 1 || configuration.Port > PortBindableItem.comPortMaxValue)
            {
                throw new Exception();
            }

            return true;
        }

        /// <summary>
        /// Unlike the device checks, an out-of-range discount does not fail startup.
        /// </summary>
        private bool OnStartKpos()
        {
            checkKpos.Checked = true;

            // The discount must fit the trackbar's Minimum..Maximum. A value outside it is reset
            // to 0 in posConfiguration itself, so a later save stores 0.
            if ((posConfiguration.Kpos.DiscountPercent < trackKposOff.Minimum) || (posConfiguration.Kpos.DiscountPercent > trackKposOff.Maximum))
            {
                posConfiguration.Kpos.DiscountPercent = 0;
            }

            return true;
        }

        /// <summary>
        /// The port is validated before the checkbox is ticked, so a bad port throws and leaves the
        /// reader unchecked.
        /// </summary>
        private bool OnStartReaderPrimary()
        {
            if (posConfiguration.ReaderPrimary.Port < 1 || posConfiguration.ReaderPrimary.Port > PortBindableItem.comPortMaxValue)
            {
                throw new Exception();
            }

            checkReaderPrimary.Checked = true;

            return true;
        }

        /// <summary>
        /// Same port rule as the primary reader: 1..PortBindableItem.comPortMaxValue, otherwise
        /// throw.
        /// </summary>
        private bool OnStartReaderSecondary()
        {
            if (posConfiguration.ReaderSecondary.Port < 1 || posConfiguration.ReaderSecondary.Port > PortBindableItem.comPortMaxValue)
            {
                throw new Exception();
            }

            checkReaderSecondary.Checked = true;

            return true;
        }

        /// <summary>
        /// Same port rule as the other readers.
        /// </summary>
        private bool OnStartReaderQR()
        {
            if (posConfiguration.ReaderQR.Port < 1 || posConfiguration.ReaderQR.Port > PortBindableItem.comPortMaxValue)
            {
                throw new Exception();
            }

            checkReaderQR.Checked = true;

            return true;
        }

        /// <summary>
        /// The port range is checked first; a bad port throws even for models this form does not
        /// tick.
        /// </summary>
        private bool OnStartScales()
        {
            if (posConfiguration.Scale.Port < 1 || posConfiguration.Scale.Port > PortBindableItem.comPortMaxValue)
            {
                throw new Exception();
            }

            // Only the DigiDs980 model ticks the scales checkbox. Any other model returns false,
            // which OnStart does not inspect.
            if (posConfiguration.Scale.Model != ScaleModelType.DigiDs980)
            {
                return false;
            }

            checkScales.Checked = true;

            return true;            
        }

        /// <summary>
        /// Validates the checkout scale port, then ticks its checkbox and copies the weighing-scale
        /// flag from the setup.
        /// </summary>
        private bool OnStartCheckoutScales()
        {
            if (posConfiguration.CheckoutScale.Port < 1 || posConfiguration.CheckoutScale.Port > PortBindableItem.comPortMaxValue)
            {
                throw new Exception();
            }

            checkCheckoutScales.Checked = true;
            checkCheckoutScaleWeighingScale.Checked = posConfiguration.CheckoutScale.CheckoutScaleWeighingScale;

            return true;
        }

        /// <summary>
        /// Throws when the server type fails ServerConfigurationTypes.ServerConfigurationCheckUp or
        /// the company code lies outside 0..numericServerCompanyCode.Maximum, so the numeric
        /// control can hold it. Its result is whatever OnStartServerAgent returns.
        /// </summary>
        private bool OnStartServer(XmlElement root)
        {
            if (ServerConfigurationTypes.ServerConfigurationCheckUp(posConfiguration.Server.ServerType) == false)
            {
                throw new Exception();
            }
            
            if (posConfiguration.Server.CompanyCode < 0 || posConfiguration.Server.CompanyCode > numericServerCompanyCode.Maximum)
            {
                throw new Exception();
            }

            // If the service control manager reports Failed for the agent service, the agent panel
            // is removed from its tab page for the rest of the session.
            if (Albeno.Pos.Configurator.Services.Scm.Get(Albeno.Pos.Configurator.Services.Agent.Service) == Albeno.Pos.Configurator.Services.Scm.Gets.Failed)
            {
                tabpServerAgent.Controls.Remove(panelServerAgent);
            }

            checkServer.Checked = true;

            // root is the raw server element. If the file has none it is null, and the call
            // throws, which OnStart reports as a setup error.
            return OnStartServerAgent(root);
        }

        /// <summary>
        /// Fills the agent controls from the agent child elements of the server element, then
        /// enables the extra agent controls when albeno is set. It returns true whenever it does
        /// not throw.
        /// </summary>
        private bool OnStartServerAgent(XmlElement root)
        {
            // The XPath "agent" matches only direct children of root.
            XmlNodeList agents = root.SelectNodes("agent");

            if (agents.Count > 0)
            {
                int id;
                int period;

                foreach (XmlNode xmlnode in agents)
                {
                    // Both attributes are required and must be integers. A missing attribute gives
                    // a null reference and a bad number a FormatException, and either one fails
                    // startup through OnStart.
                    id = Int32.Parse(xmlnode.Attributes["id"].Value.Trim());
                    period = Int32.Parse(xmlnode.Attributes["period"].Value.Trim());

                    // For example, <agent id="4" period="30"/> sets numericAgent4 to 30 and ticks
                    // checkAgent4. Ids not listed here are ignored. A repeated id overwrites the
                    // earlier one, and a period outside the numeric control's range throws.
                    switch (id)
                    {
                        case 1:
                            {
                                numericAgent1.Value = period;
                                checkAgent1.Checked = true;
                                break;
                            }
                        case 3:
                            {
                                numericAgent3.Value = period;
                                checkAgent3.Checked = true;
                                break;
                            }
                        case 4:
                            {
                                numericAgent4.Value = period;
                                checkAgent4.Checked = true;
                                break;
                            }
                        case 5:
                            {
                                numericAgent5.Value = period;
                                checkAgent5.Checked = true;
                                break;
                            }
                        case 6:
                            {
                                numericAgent6.Value = period;
                                checkAgent6.Checked = true;
                                break;
                            }
                        case 7:
                            {
                                numericAgent7.Value = period;
                                checkAgent7.Checked = true;
                                break;
                            }
                        case 9:
                            {
                                numericAgent9.Value = period;
                                checkAgent9.Checked = true;
                                break;
                            }
                    }
                }
            }

            // The clear button and label are revealed, and the second agent's button enabled, only
            // when albeno is set. Start assigns albeno before OnStart runs.
            if (albeno == true)
            {
                buttonAgent2.Enabled = buttonAgentClear.Visible = labelAgentClear.Visible = true;
            }

            return true;
        }

        /// <summary>
        /// Marks the first Wpos model on load; the setup's Wpos content is not otherwise read here.
        /// </summary>
        private bool OnStartWpos()
        {
            this.radioWposModel1.Checked = true;

            return true;
        }

        /// <summary>
        /// Only ticks the Spos checkbox; OnWriter copies the hostname from the form back into Spos.
        /// </summary>
        private bool OnStartSpos()
        {
            checkSpos.Checked = true;

            return true;
        }

        /// <summary>
        /// Copies form state into posConfiguration, validates it, saves the setup and initializes
        /// the Pos and Agent database domains. It returns true only when all of that finishes.
        /// Every exception is logged and turned into false, including the ones the SCO and EFT
        /// checks throw on purpose.
        /// </summary>
        private bool OnWriter()
        {
            try
            {
                // SetBaudRate runs first, so any baud-rate value it stores is in posConfiguration
                // before the save.
                SetBaudRate();

                // The Spos hostname is taken from the server instance text box, not from a
                // dedicated Spos control.
                if (posConfiguration.Spos != null)
                {
                    posConfiguration.Spos.Hostname = textServerInstanceName.Text;
                }

                // This converts the checkbox back to the enum: ticked gives Quantity, unticked
                // gives Amount.
                if (checkQuantityWeightBarcode.Checked == true)
                {
                    posConfiguration.QuantityWeightBarcodes = QuantityWeightBarcodeType.Quantity;
                }
                else
                {
                    posConfiguration.QuantityWeightBarcodes = QuantityWeightBarcodeType.Amount;
                }

                //ADDED FOR EPSIGNAL
                posConfiguration.LocalDatabaseExpress = checkExpress.Checked;
                if (this.posConfiguration.EpSignal != null)
                {
                    // The EpSignal company code and POS number are always overwritten from the
                    // server section and PosNumber, so values the user typed for them are not
                    // kept. A missing server section throws here and ends in the catch below.
                    posConfiguration.EpSignal.Sifra_Preduzeca = posConfiguration.Server.CompanyCode.ToString();
                    posConfiguration.EpSignal.Broj_Kase = posConfiguration.PosNumber.ToString();

                    try
                    {
                        // Server.InstanceName is split at ':' into host and port. For example,
                        // "host:5000" gives Ip_Adresa "host" and Port "5000".
                        this.posConfiguration.EpSignal.Ip_Adresa = this.posConfiguration.Server.InstanceName.Split(':')[0];
                    }
                    catch
                    {
                        this.posConfiguration.EpSignal.Ip_Adresa = string.Empty;
                    }

                    try
                    {
                        // Without a colon, index 1 is out of range and Port becomes empty, which
                        // CheckEpSignalOnSave then reports as unset.
                        this.posConfiguration.EpSignal.Port = this.posConfiguration.Server.InstanceName.Split(':')[1];
                    }
                    catch 
                    {
                        this.posConfiguration.EpSignal.Port = string.Empty;
                    }

                    // EpSignal validation is the only check here that returns false instead of
                    // throwing, so it exits before any other check runs.
                    Boolean epSignalValid = CheckEpSignalOnSave();

                    if (epSignalValid == false)
                        return false;
                }

                // LocalPathExeptionOnSave runs before the SCO and EFT checks, so whatever it
                // changes happens even if they fail.
                LocalPathExeptionOnSave();

                //ADDED FOR SCO
                CheckScoOnSave();

                //ADDED FOR EFT
                CheckEftProtocolConfiguration();

                // The SCO and EFT checks above run before anything is written. If they throw, the
                // catch logs the error and returns false. Then the setup file is saved, and both
                // database domains are initialized.
                posConfigurationManager.Save(posConfiguration);

                // Each initializer gets a fresh connection string from checkExpress. The Pos
                // domain is initialized before the Agent domain, and only after the setup file has
                // been saved.
                new ConfigurationManagerFactory(GetConnectionString()).CreateInitializer(ConfigurationDomainType.Pos, GetConnectionString()).Initialize();
                new ConfigurationManagerFactory(GetConnectionString()).CreateInitializer(ConfigurationDomainType.Agent, GetConnectionString()).Initialize();
                
                return true;
            }
            catch (Exception exception)
            {
                Logger.Log.Error("Cannot write configuration.", exception);
            }

            // Reached only through the catch; the caller gets false with no message from this
            // method.
            return false;
        }

        /// <summary>
        /// Asks the user to confirm, then runs the replicator agent task whose id is given. The
        /// form is hidden while the request runs, and the agent's error text is shown if the task
        /// fails.
        /// </summary>
        private void Request(int id, string name)
        {
            // Nothing happens unless the user answers Yes.
            if (DialogResult.Yes == MessageBox.Show(this, "Request Replicator Task?\n" + name, "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                // The form is hidden for the whole request and shown again at the end; an
                // exception in between would leave it hidden.
                Visible = false;

                Wait wait = Wait.Show("Please wait...", "Checking Replicator Agent service...");

                // The agent service is started before a client connects to it at the setup's agent IP.
                Albeno.Pos.Configurator.Services.Scm.Start(Albeno.Pos.Configurator.Services.Agent.Service);

                // agentIp is kept in the field as well as used to build the client.
                agentIp = posConfiguration.Server.AgentIp;

                Albeno.Pos.Configurator.Services.Agent agent = new Services.Agent(agentIp);

                wait.Update(null, "Waiting for result...");

                agent.Start();
                // The id is cast to byte, so only 0..255 pass through unchanged; 260, for example,
                // would be sent as 4. The call blocks until a result code comes back, and the
                // client is stopped right after.
                int result = agent.Request((byte)id, true);
                agent.Stop();

                wait.Hide();

                // The error text table is indexed one past the result code, so a result of 2 reads
                // entry 3.
                if (result != Albeno.Pos.Configurator.Services.Agent.Errors.NONE)
                {
                    MessageBox.Show(this, "Request Task Message:\n" + Albeno.Pos.Configurator.Services.Agent.Requests[(result + 1)], "Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Pending window messages are processed after the wait window is hidden and before
                // it is closed.
                Application.DoEvents();

                wait.Close();

                Visible = true;
            }
        }

        /// <summary>
        /// Runs startup and then fills the printer serial from the System domain. Controls gated on
        /// albeno are enabled only when the argument is true.
        /// </summary>
        public bool Start(bool albeno)
        {
            // albeno is stored before OnStart because OnStart and OnStartServerAgent read it to
            // enable extra controls.
            this.albeno = albeno;

            if (OnStart() == true)
            {
                // Every path where OnStart returns true has set posSystemConfigurationManager,
                // through the factory or through ChooseDatabase, so this read has a manager.
                string printerSerial = posSystemConfigurationManager.GetString("fp.serial");

                if (printerSerial != null)
                {
                    this.textPrinterSerial.Text = printerSerial;
                }

                // The server checkbox and the printer model selector can be changed only when
                // albeno is set.
                this.checkServer.Enabled = this.albeno;

                this.labelPrinterModel.Enabled = this.comboPrinterModel.Enabled = this.albeno;
                
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
