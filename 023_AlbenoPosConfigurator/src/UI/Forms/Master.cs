/*
 * Holds the main configurator window, including its configuration managers, its fiscal printer
 * helpers and the WinForms controls and data bindings for printer, server, reader, scales, EFT,
 * SCO and other settings. The constructor builds the designer layout, adds the entry assembly
 * version to the title, creates the POS configuration manager, attaches a tooltip and then adds
 * one more checkbox in code. Three helpers run on demand. One checks a local folder path against
 * the machine's drives and can create it, one test-opens a SQL Server connection, and one runs a
 * stored procedure on the local database after the user confirms. Both database helpers hide the
 * form and show a wait window while they work, then show the form again.
 */
namespace Albeno.Pos.Configurator.UI.Forms
{
    using System;
    using System.IO;
    using System.Windows.Forms;


    partial class Master : Form
    {
        #region Variables

        /// <summary>
        /// Set only in the constructor, from the factory, and it cannot be replaced afterwards
        /// because it is readonly.
        /// </summary>
        private readonly Albeno.Pos.Configuration.IPosConfigurationManager posConfigurationManager;
        private Albeno.Pos.Configuration.ISystemConfigurationManager posSystemConfigurationManager;
        private Albeno.Pos.Configuration.ISystemConfigurationManager agentSystemConfigurationManager;
        private Albeno.Pos.Configuration.IPosConfiguration posConfiguration;
        /// <summary>
        /// Both start with the explicit defaults false and null, which are the same values the
        /// runtime would give them.
        /// </summary>
        private bool albeno = false;
        private string licenser = null;
        
        private readonly string setupCaptionVersion = "PRINTER SETUP " + System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
        /// <summary>
        /// Both fiscal helpers are created with the form, so they exist before InitializeComponent
        /// or any handler runs.
        /// </summary>
        private readonly Albeno.Pos.Configurator.Devices.Fiscals.Detects detects = new Pos.Configurator.Devices.Fiscals.Detects();
        private readonly Albeno.Pos.Configurator.Devices.Fiscals.Tariffs tariffs = new Devices.Fiscals.Tariffs();
        /// <summary>
        /// Starts at -1 rather than the default 0.
        /// </summary>
        private int tariff = -1;
        /// <summary>
        /// Declared as the interface and not readonly, so another implementation can be assigned
        /// later. It starts as an online-fiscalize instance.
        /// </summary>
        private IPrinterDistinctionHelper printerOnLineFiscalize = new PrinterDistinctionOnLineFiscalize();
        private Devices.IFiscal fiscal;
        /// <summary>
        /// Control fields from here on are referenced by the form's layout code. The one created
        /// outside InitializeComponent in the shown code is cbSecondaryDisplay, which OnInit
        /// builds.
        /// </summary>
        private System.Windows.Forms.ComboBox comboProtocolType;
        private System.Windows.Forms.Label labelProtocolType;
        private System.Windows.Forms.CheckBox checkTraining;
        private System.Windows.Forms.ComboBox comboPaperSize;
        private System.Windows.Forms.Label labelPaperSize;
        private System.Windows.Forms.TabControl tabMaster;
        private System.Windows.Forms.TabPage tabpPrinter;
        private System.Windows.Forms.CheckBox checkServer;
        private System.Windows.Forms.Label labelServer;
        private System.Windows.Forms.ComboBox comboServerType;
        private System.Windows.Forms.Panel holderServer;
        private System.Windows.Forms.TabControl tabServer;
        private System.Windows.Forms.TabPage tabpServerGeneral;
        private System.Windows.Forms.NumericUpDown numericServerCompanyCode;
        private System.Windows.Forms.Label labelServerCompanyCode;
        private System.Windows.Forms.ComboBox comboServerLogon;
        private System.Windows.Forms.Label labelServerLogon;
        private System.Windows.Forms.Button buttonServerInstanceName;
        private System.Windows.Forms.TextBox textServerInstanceName;
        private System.Windows.Forms.Label labelServerInstanceName;
        private System.Windows.Forms.Button buttonPrinter;
        private System.Windows.Forms.ComboBox comboPrinterPort;
        private System.Windows.Forms.TextBox textPrinterPath;
        private System.Windows.Forms.Label labelPrinterPort;
        private System.Windows.Forms.Label labelPrinterPath;
        private System.Windows.Forms.Panel holderPrinter;
        private System.Windows.Forms.Panel panelServerAgent;
        private System.Windows.Forms.TabPage tabpServerAgent;
        private System.Windows.Forms.Label labelAgent9;
        private System.Windows.Forms.Button buttonAgent9;
        private System.Windows.Forms.NumericUpDown numericAgent9;
        private System.Windows.Forms.Label labelAgent8;
        private System.Windows.Forms.Button buttonAgent8;
        private System.Windows.Forms.Label labelAgent7;
        private System.Windows.Forms.Button buttonAgent7;
        private System.Windows.Forms.NumericUpDown numericAgent7;
        private System.Windows.Forms.Label labelAgent6;
        private System.Windows.Forms.Button buttonAgent6;
        private System.Windows.Forms.NumericUpDown numericAgent6;
        private System.Windows.Forms.Label labelAgent5;
        private System.Windows.Forms.Button buttonAgent5;
        private System.Windows.Forms.NumericUpDown numericAgent5;
        private System.Windows.Forms.Button buttonAgent4;
        private System.Windows.Forms.NumericUpDown numericAgent4;
        private System.Windows.Forms.Button buttonAgent3;
        private System.Windows.Forms.NumericUpDown numericAgent3;
        private System.Windows.Forms.Button buttonAgent2;
        private System.Windows.Forms.NumericUpDown numericAgent2;
        private System.Windows.Forms.Button buttonAgent1;
        private System.Windows.Forms.NumericUpDown numericAgent1;
        private System.Windows.Forms.CheckBox checkAgent9;
        private System.Windows.Forms.CheckBox checkAgent8;
        private System.Windows.Forms.CheckBox checkAgent7;
        private System.Windows.Forms.CheckBox checkAgent6;
        private System.Windows.Forms.CheckBox checkAgent5;
        private System.Windows.Forms.CheckBox checkAgent4;
        private System.Windows.Forms.CheckBox checkAgent3;
        private System.Windows.Forms.CheckBox checkAgent2;
        private System.Windows.Forms.CheckBox checkAgent1;
        private System.Windows.Forms.Button buttonAgentClear;
        private System.Windows.Forms.Label labelAgentClear;
        private System.Windows.Forms.NumericUpDown numericAgent8;
        private System.Windows.Forms.TabControl tabPrinter;
        private System.Windows.Forms.TabPage tabpPrinterGeneral;
        private System.Windows.Forms.Label labelPrinterSerial;
        private System.Windows.Forms.Label labelPrinterDetected;
        private System.Windows.Forms.Label textPrinterSerial;
        private System.Windows.Forms.Label textPrinterDetected;
        private System.Windows.Forms.Label textPrinterOwner;
        private System.Windows.Forms.Label labelPrinterOwner;
        private System.Windows.Forms.Label textPrinterVersion;
        private System.Windows.Forms.Label labelPrinterVersion;
        private System.Windows.Forms.Label labelPrinterTariffs;
        private System.Windows.Forms.Label labelPrinterFlags;
        private System.Windows.Forms.ListBox listPrinterFlags;
        private System.Windows.Forms.ListBox listPrinterTariffs;
        private System.Windows.Forms.TabPage tabpPrinterOperations;
        private System.Windows.Forms.Button buttonPrinterSetup;
        private System.Windows.Forms.Button buttonPrinterReportX;
        private System.Windows.Forms.Button buttonPrinterReportZ;
        private System.Windows.Forms.TabPage tabpServer;
        private System.Windows.Forms.TabPage tabpReader;
        private System.Windows.Forms.CheckBox checkReaderPrimary;
        private System.Windows.Forms.ComboBox comboReaderPrimaryPort;
        private System.Windows.Forms.Label labelReaderPrimaryPort;
        private System.Windows.Forms.ComboBox comboReaderPrimaryBaudRate;
        private System.Windows.Forms.Label labelReaderPrimaryBaud;
        private System.Windows.Forms.Panel holderReaderPrimary;
        private System.Windows.Forms.TabPage tabpCards;
        private System.Windows.Forms.Panel holderCards;
        private System.Windows.Forms.Label labelCardsUrl;
        private System.Windows.Forms.CheckBox checkCards;
        
        private System.Windows.Forms.TextBox textCardsUrl;
        private System.Windows.Forms.ComboBox comboPrinterModel;
        private System.Windows.Forms.Label labelPrinterModel;
        private System.Windows.Forms.RadioButton radioWposModel1;
        private System.Windows.Forms.RadioButton radioWpos;
        private System.Windows.Forms.TabPage tabpWpos;
        private System.Windows.Forms.CheckBox checkKpos;
        private System.Windows.Forms.Label labelKposWpos;
        private NumericUpDown numericKposSector;
        private Label labelKposSector;
        private NumericUpDown numericWposModel1Sector;
        private Label labelWposModel1Sector;
        private Button buttonWposModel1Point;
        private TextBox textWposModel1Point;
        private Label labelWposModel1Point;
        private Label labelKposOff;
        private TrackBar trackKposOff;
        private CheckBox checkCardsAlter;
        private TabPage tabpScales;
        private CheckBox checkScales;
        private Panel holderScales;
        private Label labelScalesBaud;
        private ComboBox comboScalesPort;
        private Label labelScalesPort;
        private ComboBox comboScalesBaudRate;
        private ComboBox comboScalesModel;
        private Label labelScalesModel;
        private System.Windows.Forms.TabPage tabpSpos;
        private System.Windows.Forms.NumericUpDown numericSposSector;
        private System.Windows.Forms.Label labelSposSector;
        private System.Windows.Forms.CheckBox checkSpos;
        private TabPage tabpCheckoutScales;
        private Panel holderCheckoutScales;
        private ComboBox comboCheckoutScalesModel;
        private ComboBox comboCheckoutScalesPort;
        private Label labelCheckoutScalesModel;
        private Label labelCheckoutScalesPort;
        private CheckBox checkCheckoutScales;
        private ComboBox comboServerAgentIp;
        private Label labelServerAgentIp;
        private Label lbThermalPrinterID;
        private TabPage tabpEft;
        /// <summary>
        /// Assigned in OnInit after InitializeComponent has run, not alongside the other controls.
        /// </summary>
        private CheckBox cbSecondaryDisplay;
        /// <summary>
        /// Container for non-visual components; it starts as null.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private CheckBox checkEft;
        private ComboBox comboEftPort;
        private Label labelEftLoginRepeat;
        private NumericUpDown numericEftLoginRepeat;
        private Label labelEftTransactionTimeout;
        private NumericUpDown numericEftTransactionTimeout;
        private Label labelEftPort;
        private TabPage tabpPos;
        private CheckBox checkReprint;
        private CheckBox checkQuantityWeightBarcode;
        private ComboBox comboKbshut;
        private Label labelKbshut;
        private CheckBox checkExpress;
        private ComboBox comboSplit;
        private Label labelSplit;
        private ComboBox comboSessoff;
        private Label labelSessoff;
        private NumericUpDown numericPtr;
        private Label labelPtr;
        private ComboBox comboTouch;
        private Label labelTouch;
        private CheckBox checkPrinterDisplay;
        private Label labelDisplayPort;
        private ComboBox comboDisplayPort;
        private TabPage tabPage1;
        private TextBox textServicePort;
        private Label labelServicePort;
        private TextBox textServiceHost;
        private Label labelServiceHost;
        private CheckBox checkWinservice;
        private Button buttonWinService;
        private CheckBox checkReaderSecondary;
        private Panel holderReaderSecondary;
        private ComboBox comboReaderSecondaryBaudRate;
        private Label labelReaderSecondaryBaud;
        private ComboBox comboReaderSecondaryPort;
        private Label labelReaderSecondaryPort;
        private CheckBox checkEftInstallments;
        private Label labelEftModel;
        private ComboBox comboEftModel;
        private TextBox textLocalPathExeption;
        private Label labelLocalPathExeption;
        private Label labelLocalPathExeptionDescription;
        private Button buttonLocalPathExeption;
        private TabPage tabpSCO;
        private TextBox tbPortScoCancelPosEvents;
        private Label lbPortScoCancelPosEvents;
        private TextBox tbPortScoPosEvents;
        private Label lbPortScoPosEvents;
        private TextBox tbPortScoCancel;
        private Label lbPortScoCancel;
        private TextBox tbPortScoMain;
        private Label lbPortScoMain;
        private CheckBox checkSCO;
        private Label lbScoPasswordInfo;
        private TextBox tbScoPassword;
        private Label lbScoPassword;
        private CheckBox checkCheckoutScaleWeighingScale;
        private ComboBox comboReaderScoModel;
        private Label lbScoModel;
        private CheckBox cbWposAllowCoupons;
        private ComboBox comboPrinterBaudRate;
        private Label labelPrinterBaudRate;
        /// <summary>
        /// Plain string with no initializer, so it is null until assigned.
        /// </summary>
        private string agentIp;

        /// <summary>
        /// Has no access modifier, so it is private like the other fields of the class.
        /// </summary>
        Albeno.Pos.Configurator.Configurations.AdditionalConfiguratorManager additionalConfigManager;
        private Panel holderReaderQR;
        private ComboBox comboReaderQRBaudRate;
        private Label labelReaderQRBaud;
        private ComboBox comboReaderQRPort;
        private Label labelReaderQRPort;
        private CheckBox checkReaderQR;
        private Button buttonEftTID;
        private TextBox textEftTID;
        private Label labelEftTID;
        private NumericUpDown numericJezik_Id;
        private Label labelJezik_Id;
        private NumericUpDown numericInterval_Slanja_Racuna;
        private Label labelInterval_Slanja_Racuna;
        private NumericUpDown numericTimeOutKonekcije;
        private Label labelTimeOutKonekcije;
        private NumericUpDown numericInterval_AgentBackup;
        private Label labelInterval_AgentBackup;
        private NumericUpDown numericInterval_Provera_Konekcije;
        private Label labelInterval_Provera_Konekcije;
        private TextBox textDB_Password;
        private Label labelDB_Password;
        private TextBox textDB_Username;
        private Label labelDB_Username;
        private TextBox textDB_Server;
        private Label labelDB_Server;
        private NumericUpDown numericSifra_OJ;
        private Label labelSifra_OJ;
        private Label labelEftPrintFlag;
        private ComboBox comboEftPrintFlag;
        private Label labelFiscalizationServicePath;
        private TextBox textFiscalizationServicePath;
        private Button btnAdditionalConfiguration;
        private CheckBox checkEftLanCommunication;
        private bool printerBinding;
        /// <summary>
        /// Each Binding field can hold one WinForms data binding between a control property and a
        /// data source member. The names follow the control or the setting they serve.
        /// </summary>
        private Binding textCardsUrlBinding;
        private Binding checkCardsAlterBinding;
        private Binding numericKposSectorBinding;
        private Binding trackKposOffBinding;
        private Binding comboReaderPrimaryPortBinding;
        private Binding comboReaderPrimaryBaudRateBinding;
        private Binding comboReaderSecondaryPortBinding;
        private Binding comboReaderSecondaryBaudRateBinding;
        private Binding comboReaderQRPortBinding;
        private Binding comboReaderQRBaudRateBinding;
        private Binding comboScalesPortBinding;
        private Binding comboScalesBaudRateBinding;
        private Binding serverInstanceNameBinding;
        private Binding serverLogonBinding;
        private Binding serverCompanyCodeBinding;
        private Binding serverAgentIpBinding;
        private Binding serverTypeBinding;
        private Binding numericSposSectorBinding;
        private Binding printerPortBinding;
        private Binding printerPathBinding;
        private Binding comboPrinterBaudRateBinding;
        private Binding printerFiskalizationServiceBinding;
        private Binding comboProtocolTypeBinding;
        private Binding comboPaperSizeBinding;
        private Binding textWposModel1PointBinding;
        private Binding numericWposModel1SectorBinding;
        private Binding cbWposAllowCouponsBinding;
        private Binding comboCheckoutScalesPortBinding;
        private Binding checkCheckoutScaleWeighingScaleBinding;
        private Binding eftModelBinding;
        private Binding eftPortBinding;
        private Binding eftInstallmentsBinding;
        private Binding eftLoginRepeatBinding;
        /// <summary>
        /// This is a Binding even though its name has no Binding suffix.
        /// </summary>
        private Binding eftTransactionTimeout;
        private Binding eftPrintFlagBinding;
        private bool printFlagBinding;
        private Binding eftLanCommunicationBinding;
        private Binding displayPortBinding;
        private Binding winservicePortBinding;
        private Binding winserviceHostBinding;
        private Binding LocalPathExeptionBinding;
        private Binding scoPortMainBinding;
        private Binding scoPortCancelBinding;
        private Binding scoPortPosEventsBinding;
        private Binding scoPortCancelPosEventsBinding;
        private Binding scoPasswordBinding;
        private Binding comboScoModelBinding;
        private Binding Sifra_PreduzecaBinding;
        private Binding Jezik_IdBinding;
        private Binding DB_ServerBinding;
        private Binding DB_UsernameBinding;
        private Binding DB_PasswordBinding;
        private Binding Sifra_OJBinding;
        private Binding Broj_KaseBinding;
        private Binding Ip_AdresaBinding;
        private Binding PortBinding;
        private Binding Interval_Slanja_RacunaBinding;
        private Binding Interval_Provera_KonekcijeBinding;
        private Binding Interval_AgentBackupBinding;
        private Binding TimeOutKonekcijeBinding;
        private bool epSignalBinding;
        #endregion
        
        public Master()
        {
            // Must run first. The title change, the tooltip and OnInit below all use controls that
            // this call creates.
            this.InitializeComponent();

            this.Text += System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
                
            // The factory decides which IPosConfigurationManager implementation the form works
            // with. This is the only place the readonly field can be assigned.
            this.posConfigurationManager = new Albeno.Pos.Configuration.PosConfigurationManagerFactory().Create();

            // The tooltip is kept in a local variable, not a field. ShowAlways lets the balloon
            // appear even when the form is not the active window.
            ToolTip toolTip = new ToolTip();
            toolTip.ToolTipIcon = ToolTipIcon.Info;
            toolTip.IsBalloon = true;
            toolTip.ShowAlways = true;

            toolTip.SetToolTip(this.checkCheckoutScaleWeighingScale, "Please note, when this option is used remember to exclude Till option (CheckoutScaleWeight, daLiKontrolnoMerenje)");

            // Called last, because OnInit adds a control to tabpPos, which exists only after
            // InitializeComponent.
            OnInit();
        }

        private void OnInit()
        {
            // Builds the secondary display checkbox in code, with a fixed location (80, 238),
            // size, and tab index 69 on the POS page. Adding it to tabpPos.Controls is what makes
            // it show up, and from then on it belongs to that page's control collection.
            cbSecondaryDisplay = new CheckBox
            {
                Location = new System.Drawing.Point(80, 238),
                Name = "cbSecondaryDisplay",
                Size = new System.Drawing.Size(368, 19),
                TabIndex = 69,
                Text = "Secondary Display Screen"
            };
            this.tabpPos.Controls.Add(cbSecondaryDisplay);
        }

        /// <summary>
        /// Checks a local folder setting. It matches the path's drive root against the machine's
        /// logical drives and, when the folder is missing, offers to create it. Every failure and
        /// every refusal clears textLocalPathExeption (the text box), not the argument. When
        /// MessageOk is true, a confirmation appears only if no error dialog was shown and the text
        /// box is still non-empty. Example: if the user answers No to creating the folder, the text
        /// is cleared, NoExeptions stays true, the length check fails, and no OK message appears.
        /// PathExeption must not be null, because its Length is read first.
        /// </summary>
        private void CheckLocalPathExeption(String PathExeption, bool MessageOk)
        {
            //check local path exeption
            if (PathExeption.Length == 0) return;
            // An empty path returns before this point with no message at all, so a blank setting
            // is treated as valid.
            // Takes the drive root: "D:\Data\Local" gives "D:\". A relative path such as
            // "Data\Local" gives an empty root, which matches no drive and ends in the "Partition
            // does not exist" error below.
            String PathDisk = Path.GetPathRoot(PathExeption);
            // Becomes true only when some drive's name equals the path root.
            bool DiskExtest = false;
            // Stays true unless an error dialog is shown, either for a failed folder creation or
            // for an unknown drive.
            bool NoExeptions = true;

            // DriveInfo.ToString returns the drive name, such as "C:\", which is the same shape
            // Path.GetPathRoot returns for a local absolute path.
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            foreach (DriveInfo d in allDrives)
            {
                    // The comparison ignores case, so a root of "d:\" still matches the drive
                    // "D:\".
                    if (String.Equals(PathDisk, d.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        DiskExtest = true;
                        //first check if the directory exists
                        if (System.IO.Directory.Exists(PathExeption))
                        {
                            //path exists
                        }
                        else
                        {
                            //path not exists - ask for create a new one
                            //or change a local path exeption parameter
                            try
                            {
                                // The question sits inside the try, so an exception from
                                // CreateDirectory (for example, no write access on that drive)
                                // lands in the catch below instead of escaping to the caller.
                                DialogResult dialogResult = MessageBox.Show(this,"Path does not exist...Create?", "Checking local path exeption...", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (dialogResult == DialogResult.No)
                                {
                                    // Declining clears the setting but does not count as an error,
                                    // so NoExeptions stays true.
                                    textLocalPathExeption.Text = String.Empty;
                                }
                                else
                                {
                                    Directory.CreateDirectory(PathExeption);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Shows the path and the exception text, then clears the setting
                                // and marks the check as failed.
                                MessageBox.Show(this, "Not able to create folder:\n" + PathExeption + "\n" + ex.Message, "Checking local path exeption...", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                textLocalPathExeption.Text = String.Empty;
                                NoExeptions = false;
                            }
                            
                        }
                        // Stops at the first matching drive, because only one drive can have a
                        // given name.
                        break;
                    }
            }

            // Also reached for a UNC path: "\\server\share\dir" has the root "\\server\share",
            // which is no drive name, so the partition error appears.
            if (!DiskExtest)
            {
                MessageBox.Show(this,"Partition (windows drive) does not exist: " + PathDisk, "Checking local path exeption...", MessageBoxButtons.OK, MessageBoxIcon.Error);
                textLocalPathExeption.Text = String.Empty;
                NoExeptions = false;
            }

            // Without MessageOk the method only reports problems; success stays silent.
            if (MessageOk)
            {
                if (NoExeptions && textLocalPathExeption.Text.Length > 0)
                {
                    MessageBox.Show(this,"Local path exeption parameter OK.", "Checking local path exeption...", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            //end of check local path exeption

        }

        /// <summary>
        /// Tests whether a SQL Server instance accepts a login, using a fixed database name and
        /// fixed credentials. It does this by opening a connection and closing it again, with no
        /// query. The result, success or the exception message, is shown in a message box. The form
        /// is hidden for the whole test.
        /// </summary>
        private void Check(string server)
        {
            this.Visible = false;

            // The wait window is shown before the connection attempt and closed once after the
            // try, whichever branch ran.
            Wait wait = Wait.Show("Please wait...","Connecting to SQL Server...",0);

            #region Connection Test
            try
            {
                System.Data.SqlClient.SqlConnectionStringBuilder builder = new System.Data.SqlClient.SqlConnectionStringBuilder();
                // A null server name becomes an empty string, so the builder receives a string
                // rather than null.
                builder.DataSource = server ?? String.Empty;
                builder.InitialCatalog = "hubie_pos";
                builder.UserID = "posnet";
                builder.Password = "PASSWORD_PLACEHOLDER";
                System.Data.SqlClient.SqlConnection cn = new System.Data.SqlClient.SqlConnection(builder.ConnectionString);
                // Open followed directly by Close checks only that the server can be reached and
                // the login works. Nothing is read.
                cn.Open();
                cn.Close();
                // Both branches hide the wait window before showing their message box, and the
                // single Close comes after the try.
                wait.Hide();
                MessageBox.Show(this, "Server:\n" + server, "Server Connection Ok", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception exception)
            {
                // Any exception, from building the connection string or from opening it, is caught
                // here and shown with its message, so the method always reaches the lines that
                // close the wait window and show the form.
                wait.Hide();
                MessageBox.Show(this, exception.Message, "Server Connection Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            #endregion
            wait.Close();
            // Shows the form again on both the success and failure paths, because the catch
            // handles every exception from the test.
            this.Visible = true;
        }

        /// <summary>
        /// Runs the stored procedure sp_posPLUReset on the local database after a Yes/No
        /// confirmation. The connection string comes from GetConnectionString. The form stays
        /// hidden behind a wait window while the procedure runs. Answering No does nothing except
        /// the log entry written beforehand.
        /// </summary>
        private void DarkoReset()
        {
            // Logged before the question, so a cancelled reset is recorded too.
            Logger.Log.Info("Local PLU reset.");

            if (System.Windows.Forms.DialogResult.Yes == System.Windows.Forms.MessageBox.Show(this, "Local Database PLU Reset (Max Eraser)?", "Confirm", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question))
            {
                this.Visible = false;

                Wait wait = Wait.Show("Please wait...", "Running Local Database PLU Reset...", 0);

                #region Execution
                try
                {
                    Logger.Log.Debug("Stored procedure sp_posPLUReset invokation.");
                    // The connection is not opened explicitly. SqlDataAdapter.Fill opens a closed
                    // connection for the call and closes it again afterwards.
                    System.Data.SqlClient.SqlConnection cn = new System.Data.SqlClient.SqlConnection(GetConnectionString());

                    System.Data.SqlClient.SqlCommand cm = new System.Data.SqlClient.SqlCommand("sp_posPLUReset", cn);
                    cm.CommandType = System.Data.CommandType.StoredProcedure;
                    // Allows the procedure 60 seconds instead of the SqlCommand default of 30
                    // before a timeout exception ends up in the catch.
                    cm.CommandTimeout = 60;

                    System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(cm);
                    System.Data.DataSet ds = new System.Data.DataSet();

                    // Fill executes the procedure, and any result sets it returns are loaded into
                    // ds.
                    da.Fill(ds);
                }
                catch (Exception exception)
                {
                    // On failure, the wait window is hidden first, then the exception is logged in
                    // full and its message is shown. There is no message on success; the wait
                    // window simply closes.
                    wait.Hide();
                    Logger.Log.Error("Local PLU reset failed", exception);
                    MessageBox.Show(this, exception.Message, "Reset Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                #endregion
                // Reached after both success and failure, because the catch takes every exception.
                // It closes the wait window and shows the form again.
                wait.Close();
                this.Visible = true;
            }
        }
    }
}
