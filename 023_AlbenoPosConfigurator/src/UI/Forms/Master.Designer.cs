using System;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceProcess;
using System.IO;
using System.Net.Sockets;
using System.Timers;
using Albeno.Pos.Configuration;
using System.Collections.Generic;

namespace Albeno.Pos.Configurator.UI.Forms
{
	/// <summary>
	/// Main user interface.
	/// </summary>
	internal partial class Master : System.Windows.Forms.Form
	{
        /// <summary>
        /// Builds every tab and control and wires their handlers; holders start hidden, and the
        /// handlers of the matching check boxes show them.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Master));
            this.tabMaster = new System.Windows.Forms.TabControl();
            this.tabpPos = new System.Windows.Forms.TabPage();
            this.buttonLocalPathExeption = new System.Windows.Forms.Button();
            this.textLocalPathExeption = new System.Windows.Forms.TextBox();
            this.labelLocalPathExeption = new System.Windows.Forms.Label();
            this.labelLocalPathExeptionDescription = new System.Windows.Forms.Label();
            this.checkReprint = new System.Windows.Forms.CheckBox();
            this.checkQuantityWeightBarcode = new System.Windows.Forms.CheckBox();
            this.comboKbshut = new System.Windows.Forms.ComboBox();
            this.labelKbshut = new System.Windows.Forms.Label();
            this.checkExpress = new System.Windows.Forms.CheckBox();
            this.comboSplit = new System.Windows.Forms.ComboBox();
            this.labelSplit = new System.Windows.Forms.Label();
            this.comboSessoff = new System.Windows.Forms.ComboBox();
            this.labelSessoff = new System.Windows.Forms.Label();
            this.numericPtr = new System.Windows.Forms.NumericUpDown();
            this.labelPtr = new System.Windows.Forms.Label();
            this.comboTouch = new System.Windows.Forms.ComboBox();
            this.labelTouch = new System.Windows.Forms.Label();
            this.tabpReader = new System.Windows.Forms.TabPage();
            this.holderReaderSecondary = new System.Windows.Forms.Panel();
            this.comboReaderSecondaryBaudRate = new System.Windows.Forms.ComboBox();
            this.labelReaderSecondaryBaud = new System.Windows.Forms.Label();
            this.comboReaderSecondaryPort = new System.Windows.Forms.ComboBox();
            this.labelReaderSecondaryPort = new System.Windows.Forms.Label();
            this.checkReaderSecondary = new System.Windows.Forms.CheckBox();
            this.holderReaderPrimary = new System.Windows.Forms.Panel();
            this.comboReaderPrimaryBaudRate = new System.Windows.Forms.ComboBox();
            this.labelReaderPrimaryBaud = new System.Windows.Forms.Label();
            this.comboReaderPrimaryPort = new System.Windows.Forms.ComboBox();
            this.labelReaderPrimaryPort = new System.Windows.Forms.Label();
            this.checkReaderPrimary = new System.Windows.Forms.CheckBox();
            this.tabpServer = new System.Windows.Forms.TabPage();
            this.holderServer = new System.Windows.Forms.Panel();
            this.tabServer = new System.Windows.Forms.TabControl();
            this.tabpServerGeneral = new System.Windows.Forms.TabPage();
            this.numericSifra_OJ = new System.Windows.Forms.NumericUpDown();
            this.labelSifra_OJ = new System.Windows.Forms.Label();
            this.numericInterval_Slanja_Racuna = new System.Windows.Forms.NumericUpDown();
            this.labelInterval_Slanja_Racuna = new System.Windows.Forms.Label();
            this.numericTimeOutKonekcije = new System.Windows.Forms.NumericUpDown();
            this.labelTimeOutKonekcije = new System.Windows.Forms.Label();
            this.numericInterval_AgentBackup = new System.Windows.Forms.NumericUpDown();
            this.labelInterval_AgentBackup = new System.Windows.Forms.Label();
            this.numericInterval_Provera_Konekcije = new System.Windows.Forms.NumericUpDown();
            this.labelInterval_Provera_Konekcije = new System.Windows.Forms.Label();
            this.textDB_Password = new System.Windows.Forms.TextBox();
            this.labelDB_Password = new System.Windows.Forms.Label();
            this.textDB_Username = new System.Windows.Forms.TextBox();
            this.labelDB_Username = new System.Windows.Forms.Label();
            this.textDB_Server = new System.Windows.Forms.TextBox();
            this.labelDB_Server = new System.Windows.Forms.Label();
            this.numericJezik_Id = new System.Windows.Forms.NumericUpDown();
            this.labelJezik_Id = new System.Windows.Forms.Label();
            this.trackKposOff = new System.Windows.Forms.TrackBar();
            this.labelKposOff = new System.Windows.Forms.Label();
            this.labelKposWpos = new System.Windows.Forms.Label();
            this.numericKposSector = new System.Windows.Forms.NumericUpDown();
            this.labelKposSector = new System.Windows.Forms.Label();
            this.checkKpos = new System.Windows.Forms.CheckBox();
            this.numericServerCompanyCode = new System.Windows.Forms.NumericUpDown();
            this.labelServerCompanyCode = new System.Windows.Forms.Label();
            this.comboServerLogon = new System.Windows.Forms.ComboBox();
            this.labelServerLogon = new System.Windows.Forms.Label();
            this.buttonServerInstanceName = new System.Windows.Forms.Button();
            this.textServerInstanceName = new System.Windows.Forms.TextBox();
            this.labelServerInstanceName = new System.Windows.Forms.Label();
            this.tabpServerAgent = new System.Windows.Forms.TabPage();
            this.comboServerAgentIp = new System.Windows.Forms.ComboBox();
            this.labelServerAgentIp = new System.Windows.Forms.Label();
            this.panelServerAgent = new System.Windows.Forms.Panel();
            this.labelAgentClear = new System.Windows.Forms.Label();
            this.buttonAgentClear = new System.Windows.Forms.Button();
            this.labelAgent9 = new System.Windows.Forms.Label();
            this.buttonAgent9 = new System.Windows.Forms.Button();
            this.numericAgent9 = new System.Windows.Forms.NumericUpDown();
            this.labelAgent8 = new System.Windows.Forms.Label();
            this.buttonAgent8 = new System.Windows.Forms.Button();
            this.numericAgent8 = new System.Windows.Forms.NumericUpDown();
            this.labelAgent7 = new System.Windows.Forms.Label();
            this.buttonAgent7 = new System.Windows.Forms.Button();
            this.numericAgent7 = new System.Windows.Forms.NumericUpDown();
            this.labelAgent6 = new System.Windows.Forms.Label();
            this.buttonAgent6 = new System.Windows.Forms.Button();
            this.numericAgent6 = new System.Windows.Forms.NumericUpDown();
            this.labelAgent5 = new System.Windows.Forms.Label();
            this.buttonAgent5 = new System.Windows.Forms.Button();
            this.numericAgent5 = new System.Windows.Forms.NumericUpDown();
            this.buttonAgent4 = new System.Windows.Forms.Button();
            this.numericAgent4 = new System.Windows.Forms.NumericUpDown();
            this.buttonAgent3 = new System.Windows.Forms.Button();
            this.numericAgent3 = new System.Windows.Forms.NumericUpDown();
            this.buttonAgent2 = new System.Windows.Forms.Button();
            this.numericAgent2 = new System.Windows.Forms.NumericUpDown();
            this.buttonAgent1 = new System.Windows.Forms.Button();
            this.numericAgent1 = new System.Windows.Forms.NumericUpDown();
            this.checkAgent9 = new System.Windows.Forms.CheckBox();
            this.checkAgent8 = new System.Windows.Forms.CheckBox();
            this.checkAgent7 = new System.Windows.Forms.CheckBox();
            this.checkAgent6 = new System.Windows.Forms.CheckBox();
            this.checkAgent5 = new System.Windows.Forms.CheckBox();
            this.checkAgent4 = new System.Windows.Forms.CheckBox();
            this.checkAgent3 = new System.Windows.Forms.CheckBox();
            this.checkAgent2 = new System.Windows.Forms.CheckBox();
            this.checkAgent1 = new System.Windows.Forms.CheckBox();
            this.labelServer = new System.Windows.Forms.Label();
            this.comboServerType = new System.Windows.Forms.ComboBox();
            this.checkServer = new System.Windows.Forms.CheckBox();
            this.tabpPrinter = new System.Windows.Forms.TabPage();
            this.comboPaperSize = new System.Windows.Forms.ComboBox();
            this.labelPaperSize = new System.Windows.Forms.Label();
            this.checkTraining = new System.Windows.Forms.CheckBox();
            this.comboProtocolType = new System.Windows.Forms.ComboBox();
            this.labelProtocolType = new System.Windows.Forms.Label();
            this.btnAdditionalConfiguration = new System.Windows.Forms.Button();
            this.comboPrinterBaudRate = new System.Windows.Forms.ComboBox();
            this.labelPrinterBaudRate = new System.Windows.Forms.Label();
            this.comboDisplayPort = new System.Windows.Forms.ComboBox();
            this.labelDisplayPort = new System.Windows.Forms.Label();
            this.checkPrinterDisplay = new System.Windows.Forms.CheckBox();
            this.comboPrinterModel = new System.Windows.Forms.ComboBox();
            this.labelPrinterModel = new System.Windows.Forms.Label();
            this.holderPrinter = new System.Windows.Forms.Panel();
            this.tabPrinter = new System.Windows.Forms.TabControl();
            this.tabpPrinterGeneral = new System.Windows.Forms.TabPage();
            this.listPrinterTariffs = new System.Windows.Forms.ListBox();
            this.listPrinterFlags = new System.Windows.Forms.ListBox();
            this.labelPrinterTariffs = new System.Windows.Forms.Label();
            this.labelPrinterFlags = new System.Windows.Forms.Label();
            this.textPrinterVersion = new System.Windows.Forms.Label();
            this.labelPrinterVersion = new System.Windows.Forms.Label();
            this.textPrinterOwner = new System.Windows.Forms.Label();
            this.labelPrinterOwner = new System.Windows.Forms.Label();
            this.textPrinterDetected = new System.Windows.Forms.Label();
            this.textPrinterSerial = new System.Windows.Forms.Label();
            this.labelPrinterDetected = new System.Windows.Forms.Label();
            this.labelPrinterSerial = new System.Windows.Forms.Label();
            this.tabpPrinterOperations = new System.Windows.Forms.TabPage();
            this.buttonPrinterSetup = new System.Windows.Forms.Button();
            this.buttonPrinterReportZ = new System.Windows.Forms.Button();
            this.buttonPrinterReportX = new System.Windows.Forms.Button();
            this.buttonPrinter = new System.Windows.Forms.Button();
            this.comboPrinterPort = new System.Windows.Forms.ComboBox();
            this.textPrinterPath = new System.Windows.Forms.TextBox();
            this.labelPrinterPort = new System.Windows.Forms.Label();
            this.labelPrinterPath = new System.Windows.Forms.Label();
            this.tabpEft = new System.Windows.Forms.TabPage();
            this.labelEftPrintFlag = new System.Windows.Forms.Label();
            this.comboEftPrintFlag = new System.Windows.Forms.ComboBox();
            this.comboEftModel = new System.Windows.Forms.ComboBox();
            this.labelEftModel = new System.Windows.Forms.Label();
            this.checkEftInstallments = new System.Windows.Forms.CheckBox();
            this.labelEftPort = new System.Windows.Forms.Label();
            this.comboEftPort = new System.Windows.Forms.ComboBox();
            this.labelEftLoginRepeat = new System.Windows.Forms.Label();
            this.numericEftLoginRepeat = new System.Windows.Forms.NumericUpDown();
            this.labelEftTransactionTimeout = new System.Windows.Forms.Label();
            this.numericEftTransactionTimeout = new System.Windows.Forms.NumericUpDown();
            this.checkEftLanCommunication = new System.Windows.Forms.CheckBox();
            this.checkEft = new System.Windows.Forms.CheckBox();
            this.buttonEftTID = new System.Windows.Forms.Button();
            this.textEftTID = new System.Windows.Forms.TextBox();
            this.labelEftTID = new System.Windows.Forms.Label();
            this.tabpCards = new System.Windows.Forms.TabPage();
            this.holderCards = new System.Windows.Forms.Panel();
            this.checkCardsAlter = new System.Windows.Forms.CheckBox();
            this.textCardsUrl = new System.Windows.Forms.TextBox();
            this.labelCardsUrl = new System.Windows.Forms.Label();
            this.checkCards = new System.Windows.Forms.CheckBox();
            this.tabpWpos = new System.Windows.Forms.TabPage();
            this.numericWposModel1Sector = new System.Windows.Forms.NumericUpDown();
            this.labelWposModel1Sector = new System.Windows.Forms.Label();
            this.buttonWposModel1Point = new System.Windows.Forms.Button();
            this.textWposModel1Point = new System.Windows.Forms.TextBox();
            this.labelWposModel1Point = new System.Windows.Forms.Label();
            this.radioWposModel1 = new System.Windows.Forms.RadioButton();
            this.radioWpos = new System.Windows.Forms.RadioButton();
            this.tabpSpos = new System.Windows.Forms.TabPage();
            this.checkSpos = new System.Windows.Forms.CheckBox();
            this.numericSposSector = new System.Windows.Forms.NumericUpDown();
            this.labelSposSector = new System.Windows.Forms.Label();
            this.tabpScales = new System.Windows.Forms.TabPage();
            this.holderScales = new System.Windows.Forms.Panel();
            this.comboScalesModel = new System.Windows.Forms.ComboBox();
            this.labelScalesModel = new System.Windows.Forms.Label();
            this.comboScalesBaudRate = new System.Windows.Forms.ComboBox();
            this.labelScalesBaud = new System.Windows.Forms.Label();
            this.comboScalesPort = new System.Windows.Forms.ComboBox();
            this.labelScalesPort = new System.Windows.Forms.Label();
            this.checkScales = new System.Windows.Forms.CheckBox();
            this.tabpCheckoutScales = new System.Windows.Forms.TabPage();
            this.holderCheckoutScales = new System.Windows.Forms.Panel();
            this.checkCheckoutScaleWeighingScale = new System.Windows.Forms.CheckBox();
            this.comboCheckoutScalesModel = new System.Windows.Forms.ComboBox();
            this.labelCheckoutScalesModel = new System.Windows.Forms.Label();
            this.comboCheckoutScalesPort = new System.Windows.Forms.ComboBox();
            this.labelCheckoutScalesPort = new System.Windows.Forms.Label();
            this.checkCheckoutScales = new System.Windows.Forms.CheckBox();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.buttonWinService = new System.Windows.Forms.Button();
            this.checkWinservice = new System.Windows.Forms.CheckBox();
            this.textServicePort = new System.Windows.Forms.TextBox();
            this.labelServicePort = new System.Windows.Forms.Label();
            this.textServiceHost = new System.Windows.Forms.TextBox();
            this.labelServiceHost = new System.Windows.Forms.Label();
            this.tabpSCO = new System.Windows.Forms.TabPage();
            this.comboReaderScoModel = new System.Windows.Forms.ComboBox();
            this.lbScoModel = new System.Windows.Forms.Label();
            this.lbScoPasswordInfo = new System.Windows.Forms.Label();
            this.tbScoPassword = new System.Windows.Forms.TextBox();
            this.lbScoPassword = new System.Windows.Forms.Label();
            this.tbPortScoCancelPosEvents = new System.Windows.Forms.TextBox();
            this.lbPortScoCancelPosEvents = new System.Windows.Forms.Label();
            this.tbPortScoPosEvents = new System.Windows.Forms.TextBox();
            this.lbPortScoPosEvents = new System.Windows.Forms.Label();
            this.tbPortScoCancel = new System.Windows.Forms.TextBox();
            this.lbPortScoCancel = new System.Windows.Forms.Label();
            this.tbPortScoMain = new System.Windows.Forms.TextBox();
            this.lbPortScoMain = new System.Windows.Forms.Label();
            this.checkSCO = new System.Windows.Forms.CheckBox();
            this.cbWposAllowCoupons = new System.Windows.Forms.CheckBox();
            this.holderReaderQR = new System.Windows.Forms.Panel();
            this.comboReaderQRBaudRate = new System.Windows.Forms.ComboBox();
            this.labelReaderQRBaud = new System.Windows.Forms.Label();
            this.comboReaderQRPort = new System.Windows.Forms.ComboBox();
            this.labelReaderQRPort = new System.Windows.Forms.Label();
            this.checkReaderQR = new System.Windows.Forms.CheckBox();
            this.textFiscalizationServicePath = new System.Windows.Forms.TextBox();
            this.labelFiscalizationServicePath = new System.Windows.Forms.Label();
            this.lbThermalPrinterID = new System.Windows.Forms.Label();
            this.tabMaster.SuspendLayout();
            this.tabpPos.SuspendLayout();
            this.numericPtr.BeginInit();
            this.tabpReader.SuspendLayout();
            this.holderReaderSecondary.SuspendLayout();
            this.holderReaderPrimary.SuspendLayout();
            this.tabpServer.SuspendLayout();
            this.holderServer.SuspendLayout();
            this.tabServer.SuspendLayout();
            this.tabpServerGeneral.SuspendLayout();
            this.numericSifra_OJ.BeginInit();
            this.numericInterval_Slanja_Racuna.BeginInit();
            this.numericTimeOutKonekcije.BeginInit();
            this.numericInterval_AgentBackup.BeginInit();
            this.numericInterval_Provera_Konekcije.BeginInit();
            this.numericJezik_Id.BeginInit();
            this.trackKposOff.BeginInit();
            this.numericKposSector.BeginInit();
            this.numericServerCompanyCode.BeginInit();
            this.tabpServerAgent.SuspendLayout();
            this.panelServerAgent.SuspendLayout();
            this.numericAgent9.BeginInit();
            this.numericAgent8.BeginInit();
            this.numericAgent7.BeginInit();
            this.numericAgent6.BeginInit();
            this.numericAgent5.BeginInit();
            this.numericAgent4.BeginInit();
            this.numericAgent3.BeginInit();
            this.numericAgent2.BeginInit();
            this.numericAgent1.BeginInit();
            this.tabpPrinter.SuspendLayout();
            this.holderPrinter.SuspendLayout();
            this.tabPrinter.SuspendLayout();
            this.tabpPrinterGeneral.SuspendLayout();
            this.tabpPrinterOperations.SuspendLayout();
            this.tabpEft.SuspendLayout();
            this.numericEftLoginRepeat.BeginInit();
            this.numericEftTransactionTimeout.BeginInit();
            this.tabpCards.SuspendLayout();
            this.holderCards.SuspendLayout();
            this.tabpWpos.SuspendLayout();
            this.numericWposModel1Sector.BeginInit();
            this.tabpSpos.SuspendLayout();
            this.numericSposSector.BeginInit();
            this.tabpScales.SuspendLayout();
            this.holderScales.SuspendLayout();
            this.tabpCheckoutScales.SuspendLayout();
            this.holderCheckoutScales.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabpSCO.SuspendLayout();
            this.holderReaderQR.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabMaster
            // 
            this.tabMaster.Controls.Add(this.tabpPos);
            this.tabMaster.Controls.Add(this.tabpReader);
            this.tabMaster.Controls.Add(this.tabpServer);
            this.tabMaster.Controls.Add(this.tabpPrinter);
            this.tabMaster.Controls.Add(this.tabpEft);
            this.tabMaster.Controls.Add(this.tabpCards);
            this.tabMaster.Controls.Add(this.tabpWpos);
            this.tabMaster.Controls.Add(this.tabpSpos);
            this.tabMaster.Controls.Add(this.tabpScales);
            this.tabMaster.Controls.Add(this.tabpCheckoutScales);
            this.tabMaster.Controls.Add(this.tabPage1);
            this.tabMaster.Controls.Add(this.tabpSCO);
            this.tabMaster.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMaster.Location = new System.Drawing.Point(0, 0);
            this.tabMaster.Name = "tabMaster";
            this.tabMaster.SelectedIndex = 0;
            this.tabMaster.Size = new System.Drawing.Size(612, 481);
            this.tabMaster.TabIndex = 0;
            this.tabMaster.SelectedIndexChanged += new System.EventHandler(this.tabMaster_SelectedIndexChanged);
            // 
            // tabpPos
            // 
            this.tabpPos.Controls.Add(this.buttonLocalPathExeption);
            this.tabpPos.Controls.Add(this.textLocalPathExeption);
            this.tabpPos.Controls.Add(this.labelLocalPathExeption);
            this.tabpPos.Controls.Add(this.labelLocalPathExeptionDescription);
            this.tabpPos.Controls.Add(this.checkReprint);
            this.tabpPos.Controls.Add(this.checkQuantityWeightBarcode);
            this.tabpPos.Controls.Add(this.comboKbshut);
            this.tabpPos.Controls.Add(this.labelKbshut);
            this.tabpPos.Controls.Add(this.checkExpress);
            this.tabpPos.Controls.Add(this.comboSplit);
            this.tabpPos.Controls.Add(this.labelSplit);
            this.tabpPos.Controls.Add(this.comboSessoff);
            this.tabpPos.Controls.Add(this.labelSessoff);
            this.tabpPos.Controls.Add(this.numericPtr);
            this.tabpPos.Controls.Add(this.labelPtr);
            this.tabpPos.Controls.Add(this.comboTouch);
            this.tabpPos.Controls.Add(this.labelTouch);
            this.tabpPos.Location = new System.Drawing.Point(4, 23);
            this.tabpPos.Name = "tabpPos";
            this.tabpPos.Size = new System.Drawing.Size(604, 454);
            this.tabpPos.TabIndex = 0;
            this.tabpPos.Text = "Pos";
            // 
            // buttonLocalPathExeption
            // 
            this.buttonLocalPathExeption.Enabled = false;
            this.buttonLocalPathExeption.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonLocalPathExeption.ForeColor = System.Drawing.Color.Maroon;
            this.buttonLocalPathExeption.Location = new System.Drawing.Point(512, 411);
            this.buttonLocalPathExeption.Name = "buttonLocalPathExeption";
            this.buttonLocalPathExeption.Size = new System.Drawing.Size(24, 19);
            this.buttonLocalPathExeption.TabIndex = 68;
            this.buttonLocalPathExeption.Text = "...";
            this.buttonLocalPathExeption.Click += new System.EventHandler(this.buttonLocalPathExeption_Click);
            // 
            // textLocalPathExeption
            // 
            this.textLocalPathExeption.Location = new System.Drawing.Point(122, 411);
            this.textLocalPathExeption.Name = "textLocalPathExeption";
            this.textLocalPathExeption.Size = new System.Drawing.Size(384, 20);
            this.textLocalPathExeption.TabIndex = 66;
            this.textLocalPathExeption.TextChanged += new System.EventHandler(this.textLocalPathExeption_TextChanged);
            // 
            // labelLocalPathExeption
            // 
            this.labelLocalPathExeption.Location = new System.Drawing.Point(7, 410);
            this.labelLocalPathExeption.Name = "labelLocalPathExeption";
            this.labelLocalPathExeption.Size = new System.Drawing.Size(124, 21);
            this.labelLocalPathExeption.TabIndex = 65;
            this.labelLocalPathExeption.Text = "Local path (exeption):";
            this.labelLocalPathExeption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelLocalPathExeptionDescription
            // 
            this.labelLocalPathExeptionDescription.ForeColor = System.Drawing.Color.Maroon;
            this.labelLocalPathExeptionDescription.Location = new System.Drawing.Point(95, 431);
            this.labelLocalPathExeptionDescription.Name = "labelLocalPathExeptionDescription";
            this.labelLocalPathExeptionDescription.Size = new System.Drawing.Size(443, 20);
            this.labelLocalPathExeptionDescription.TabIndex = 67;
            this.labelLocalPathExeptionDescription.Text = "(local folder where starter.exe should copy necessary components for automatic up" +
                "date)";
            this.labelLocalPathExeptionDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkReprint
            // 
            this.checkReprint.Location = new System.Drawing.Point(80, 213);
            this.checkReprint.Name = "checkReprint";
            this.checkReprint.Size = new System.Drawing.Size(368, 19);
            this.checkReprint.TabIndex = 61;
            this.checkReprint.Text = "Reprint Printer Display";
            // 
            // checkQuantityWeightBarcode
            // 
            this.checkQuantityWeightBarcode.ForeColor = System.Drawing.Color.Maroon;
            this.checkQuantityWeightBarcode.Location = new System.Drawing.Point(80, 188);
            this.checkQuantityWeightBarcode.Name = "checkQuantityWeightBarcode";
            this.checkQuantityWeightBarcode.Size = new System.Drawing.Size(368, 19);
            this.checkQuantityWeightBarcode.TabIndex = 60;
            this.checkQuantityWeightBarcode.Text = "Set Scales Barcode \'24-xxxxx-Number Of-x\'";
            // 
            // comboKbshut
            // 
            this.comboKbshut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboKbshut.ForeColor = System.Drawing.Color.Black;
            this.comboKbshut.Location = new System.Drawing.Point(80, 74);
            this.comboKbshut.Name = "comboKbshut";
            this.comboKbshut.Size = new System.Drawing.Size(390, 22);
            this.comboKbshut.TabIndex = 59;
            // 
            // labelKbshut
            // 
            this.labelKbshut.Location = new System.Drawing.Point(16, 74);
            this.labelKbshut.Name = "labelKbshut";
            this.labelKbshut.Size = new System.Drawing.Size(64, 20);
            this.labelKbshut.TabIndex = 58;
            this.labelKbshut.Text = "Shutdown:";
            this.labelKbshut.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkExpress
            // 
            this.checkExpress.ForeColor = System.Drawing.Color.Maroon;
            this.checkExpress.Location = new System.Drawing.Point(80, 162);
            this.checkExpress.Name = "checkExpress";
            this.checkExpress.Size = new System.Drawing.Size(368, 20);
            this.checkExpress.TabIndex = 57;
            this.checkExpress.Text = "Microsoft 2005 SQL Express Local Pos Database";
            this.checkExpress.CheckedChanged += new System.EventHandler(this.checkExpress_CheckedChanged);
            // 
            // comboSplit
            // 
            this.comboSplit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSplit.ForeColor = System.Drawing.Color.Black;
            this.comboSplit.Location = new System.Drawing.Point(80, 134);
            this.comboSplit.Name = "comboSplit";
            this.comboSplit.Size = new System.Drawing.Size(390, 22);
            this.comboSplit.TabIndex = 56;
            // 
            // labelSplit
            // 
            this.labelSplit.Location = new System.Drawing.Point(16, 134);
            this.labelSplit.Name = "labelSplit";
            this.labelSplit.Size = new System.Drawing.Size(64, 19);
            this.labelSplit.TabIndex = 55;
            this.labelSplit.Text = "Weight:";
            this.labelSplit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboSessoff
            // 
            this.comboSessoff.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSessoff.ForeColor = System.Drawing.Color.Black;
            this.comboSessoff.Location = new System.Drawing.Point(80, 103);
            this.comboSessoff.Name = "comboSessoff";
            this.comboSessoff.Size = new System.Drawing.Size(390, 22);
            this.comboSessoff.TabIndex = 54;
            // 
            // labelSessoff
            // 
            this.labelSessoff.Location = new System.Drawing.Point(16, 103);
            this.labelSessoff.Name = "labelSessoff";
            this.labelSessoff.Size = new System.Drawing.Size(64, 20);
            this.labelSessoff.TabIndex = 53;
            this.labelSessoff.Text = "Session Off:";
            this.labelSessoff.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericPtr
            // 
            this.numericPtr.ForeColor = System.Drawing.Color.Maroon;
            this.numericPtr.Location = new System.Drawing.Point(80, 18);
            this.numericPtr.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.numericPtr.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericPtr.Name = "numericPtr";
            this.numericPtr.Size = new System.Drawing.Size(390, 20);
            this.numericPtr.TabIndex = 52;
            this.numericPtr.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelPtr
            // 
            this.labelPtr.ForeColor = System.Drawing.Color.Maroon;
            this.labelPtr.Location = new System.Drawing.Point(16, 18);
            this.labelPtr.Name = "labelPtr";
            this.labelPtr.Size = new System.Drawing.Size(64, 19);
            this.labelPtr.TabIndex = 51;
            this.labelPtr.Text = "ID:";
            this.labelPtr.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboTouch
            // 
            this.comboTouch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboTouch.Enabled = false;
            this.comboTouch.ForeColor = System.Drawing.Color.Black;
            this.comboTouch.Location = new System.Drawing.Point(80, 45);
            this.comboTouch.Name = "comboTouch";
            this.comboTouch.Size = new System.Drawing.Size(390, 22);
            this.comboTouch.TabIndex = 50;
            // 
            // labelTouch
            // 
            this.labelTouch.Enabled = false;
            this.labelTouch.Location = new System.Drawing.Point(16, 45);
            this.labelTouch.Name = "labelTouch";
            this.labelTouch.Size = new System.Drawing.Size(64, 20);
            this.labelTouch.TabIndex = 49;
            this.labelTouch.Text = "Model:";
            this.labelTouch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabpReader
            // 
            this.tabpReader.Controls.Add(this.holderReaderQR);
            this.tabpReader.Controls.Add(this.checkReaderQR);
            this.tabpReader.Controls.Add(this.holderReaderSecondary);
            this.tabpReader.Controls.Add(this.checkReaderSecondary);
            this.tabpReader.Controls.Add(this.holderReaderPrimary);
            this.tabpReader.Controls.Add(this.checkReaderPrimary);
            this.tabpReader.Location = new System.Drawing.Point(4, 22);
            this.tabpReader.Name = "tabpReader";
            this.tabpReader.Size = new System.Drawing.Size(604, 455);
            this.tabpReader.TabIndex = 3;
            this.tabpReader.Text = "Reader";
            // 
            // holderReaderSecondary
            // 
            this.holderReaderSecondary.Controls.Add(this.comboReaderSecondaryBaudRate);
            this.holderReaderSecondary.Controls.Add(this.labelReaderSecondaryBaud);
            this.holderReaderSecondary.Controls.Add(this.comboReaderSecondaryPort);
            this.holderReaderSecondary.Controls.Add(this.labelReaderSecondaryPort);
            this.holderReaderSecondary.Location = new System.Drawing.Point(0, 178);
            this.holderReaderSecondary.Name = "holderReaderSecondary";
            this.holderReaderSecondary.Size = new System.Drawing.Size(537, 68);
            this.holderReaderSecondary.TabIndex = 8;
            this.holderReaderSecondary.Visible = false;
            // 
            // comboReaderSecondaryBaudRate
            // 
            this.comboReaderSecondaryBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboReaderSecondaryBaudRate.ForeColor = System.Drawing.Color.Black;
            this.comboReaderSecondaryBaudRate.Location = new System.Drawing.Point(80, 35);
            this.comboReaderSecondaryBaudRate.Name = "comboReaderSecondaryBaudRate";
            this.comboReaderSecondaryBaudRate.Size = new System.Drawing.Size(390, 22);
            this.comboReaderSecondaryBaudRate.TabIndex = 47;
            // 
            // labelReaderSecondaryBaud
            // 
            this.labelReaderSecondaryBaud.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelReaderSecondaryBaud.ForeColor = System.Drawing.Color.Black;
            this.labelReaderSecondaryBaud.Location = new System.Drawing.Point(17, 35);
            this.labelReaderSecondaryBaud.Name = "labelReaderSecondaryBaud";
            this.labelReaderSecondaryBaud.Size = new System.Drawing.Size(64, 20);
            this.labelReaderSecondaryBaud.TabIndex = 46;
            this.labelReaderSecondaryBaud.Text = "Baud rate:";
            this.labelReaderSecondaryBaud.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelReaderSecondaryBaud.UseMnemonic = false;
            // 
            // comboReaderSecondaryPort
            // 
            this.comboReaderSecondaryPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboReaderSecondaryPort.ForeColor = System.Drawing.Color.Black;
            this.comboReaderSecondaryPort.Location = new System.Drawing.Point(80, 7);
            this.comboReaderSecondaryPort.Name = "comboReaderSecondaryPort";
            this.comboReaderSecondaryPort.Size = new System.Drawing.Size(390, 22);
            this.comboReaderSecondaryPort.TabIndex = 45;
            // 
            // labelReaderSecondaryPort
            // 
            this.labelReaderSecondaryPort.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelReaderSecondaryPort.ForeColor = System.Drawing.Color.Black;
            this.labelReaderSecondaryPort.Location = new System.Drawing.Point(17, 7);
            this.labelReaderSecondaryPort.Name = "labelReaderSecondaryPort";
            this.labelReaderSecondaryPort.Size = new System.Drawing.Size(64, 20);
            this.labelReaderSecondaryPort.TabIndex = 44;
            this.labelReaderSecondaryPort.Text = "Port:";
            this.labelReaderSecondaryPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelReaderSecondaryPort.UseMnemonic = false;
            // 
            // checkReaderSecondary
            // 
            this.checkReaderSecondary.ForeColor = System.Drawing.Color.Maroon;
            this.checkReaderSecondary.Location = new System.Drawing.Point(16, 141);
            this.checkReaderSecondary.Name = "checkReaderSecondary";
            this.checkReaderSecondary.Size = new System.Drawing.Size(151, 19);
            this.checkReaderSecondary.TabIndex = 7;
            this.checkReaderSecondary.Text = "Secondary Reader Exists";
            this.checkReaderSecondary.CheckedChanged += new System.EventHandler(this.checkReaderSecondary_CheckedChanged);
            // 
            // holderReaderPrimary
            // 
            this.holderReaderPrimary.Controls.Add(this.comboReaderPrimaryBaudRate);
            this.holderReaderPrimary.Controls.Add(this.labelReaderPrimaryBaud);
            this.holderReaderPrimary.Controls.Add(this.comboReaderPrimaryPort);
            this.holderReaderPrimary.Controls.Add(this.labelReaderPrimaryPort);
            this.holderReaderPrimary.Location = new System.Drawing.Point(0, 55);
            this.holderReaderPrimary.Name = "holderReaderPrimary";
            this.holderReaderPrimary.Size = new System.Drawing.Size(537, 68);
            this.holderReaderPrimary.TabIndex = 6;
            this.holderReaderPrimary.Visible = false;
            // 
            // comboReaderPrimaryBaudRate
            // 
            this.comboReaderPrimaryBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboReaderPrimaryBaudRate.ForeColor = System.Drawing.Color.Black;
            this.comboReaderPrimaryBaudRate.Location = new System.Drawing.Point(80, 35);
            this.comboReaderPrimaryBaudRate.Name = "comboReaderPrimaryBaudRate";
            this.comboReaderPrimaryBaudRate.Size = new System.Drawing.Size(390, 22);
            this.comboReaderPrimaryBaudRate.TabIndex = 47;
            // 
            // labelReaderPrimaryBaud
            // 
            this.labelReaderPrimaryBaud.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelReaderPrimaryBaud.ForeColor = System.Drawing.Color.Black;
            this.labelReaderPrimaryBaud.Location = new System.Drawing.Point(17, 35);
            this.labelReaderPrimaryBaud.Name = "labelReaderPrimaryBaud";
            this.labelReaderPrimaryBaud.Size = new System.Drawing.Size(64, 20);
            this.labelReaderPrimaryBaud.TabIndex = 46;
            this.labelReaderPrimaryBaud.Text = "Baud rate:";
            this.labelReaderPrimaryBaud.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelReaderPrimaryBaud.UseMnemonic = false;
            // 
            // comboReaderPrimaryPort
            // 
            this.comboReaderPrimaryPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboReaderPrimaryPort.ForeColor = System.Drawing.Color.Black;
            this.comboReaderPrimaryPort.Location = new System.Drawing.Point(80, 7);
            this.comboReaderPrimaryPort.Name = "comboReaderPrimaryPort";
            this.comboReaderPrimaryPort.Size = new System.Drawing.Size(390, 22);
            this.comboReaderPrimaryPort.TabIndex = 45;
            // 
            // labelReaderPrimaryPort
            // 
            this.labelReaderPrimaryPort.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelReaderPrimaryPort.ForeColor = System.Drawing.Color.Black;
            this.labelReaderPrimaryPort.Location = new System.Drawing.Point(17, 7);
            this.labelReaderPrimaryPort.Name = "labelReaderPrimaryPort";
            this.labelReaderPrimaryPort.Size = new System.Drawing.Size(64, 20);
            this.labelReaderPrimaryPort.TabIndex = 44;
            this.labelReaderPrimaryPort.Text = "Port:";
            this.labelReaderPrimaryPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelReaderPrimaryPort.UseMnemonic = false;
            // 
            // checkReaderPrimary
            // 
            this.checkReaderPrimary.ForeColor = System.Drawing.Color.Maroon;
            this.checkReaderPrimary.Location = new System.Drawing.Point(16, 18);
            this.checkReaderPrimary.Name = "checkReaderPrimary";
            this.checkReaderPrimary.Size = new System.Drawing.Size(151, 19);
            this.checkReaderPrimary.TabIndex = 5;
            this.checkReaderPrimary.Text = "Primary Reader Exists";
            this.checkReaderPrimary.CheckedChanged += new System.EventHandler(this.checkReaderPrimary_CheckedChanged);
            // 
            // tabpServer
            // 
            this.tabpServer.Controls.Add(this.holderServer);
            this.tabpServer.Controls.Add(this.labelServer);
            this.tabpServer.Controls.Add(this.comboServerType);
            this.tabpServer.Controls.Add(this.checkServer);
            this.tabpServer.Location = new System.Drawing.Point(4, 22);
            this.tabpServer.Name = "tabpServer";
            this.tabpServer.Size = new System.Drawing.Size(604, 455);
            this.tabpServer.TabIndex = 1;
            this.tabpServer.Text = "Server";
            // 
            // holderServer
            // 
            this.holderServer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.holderServer.Controls.Add(this.tabServer);
            this.holderServer.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.holderServer.Location = new System.Drawing.Point(0, 88);
            this.holderServer.Name = "holderServer";
            this.holderServer.Size = new System.Drawing.Size(604, 367);
            this.holderServer.TabIndex = 23;
            this.holderServer.Visible = false;
            // 
            // tabServer
            // 
            this.tabServer.Controls.Add(this.tabpServerGeneral);
            this.tabServer.Controls.Add(this.tabpServerAgent);
            this.tabServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabServer.Location = new System.Drawing.Point(0, 0);
            this.tabServer.Name = "tabServer";
            this.tabServer.SelectedIndex = 0;
            this.tabServer.Size = new System.Drawing.Size(600, 363);
            this.tabServer.TabIndex = 0;
            // 
            // tabpServerGeneral
            // 
            this.tabpServerGeneral.Controls.Add(this.numericSifra_OJ);
            this.tabpServerGeneral.Controls.Add(this.labelSifra_OJ);
            this.tabpServerGeneral.Controls.Add(this.numericInterval_Slanja_Racuna);
            this.tabpServerGeneral.Controls.Add(this.labelInterval_Slanja_Racuna);
            this.tabpServerGeneral.Controls.Add(this.numericTimeOutKonekcije);
            this.tabpServerGeneral.Controls.Add(this.labelTimeOutKonekcije);
            this.tabpServerGeneral.Controls.Add(this.numericInterval_AgentBackup);
            this.tabpServerGeneral.Controls.Add(this.labelInterval_AgentBackup);
            this.tabpServerGeneral.Controls.Add(this.numericInterval_Provera_Konekcije);
            this.tabpServerGeneral.Controls.Add(this.labelInterval_Provera_Konekcije);
            this.tabpServerGeneral.Controls.Add(this.textDB_Password);
            this.tabpServerGeneral.Controls.Add(this.labelDB_Password);
            this.tabpServerGeneral.Controls.Add(this.textDB_Username);
            this.tabpServerGeneral.Controls.Add(this.labelDB_Username);
            this.tabpServerGeneral.Controls.Add(this.textDB_Server);
            this.tabpServerGeneral.Controls.Add(this.labelDB_Server);
            this.tabpServerGeneral.Controls.Add(this.numericJezik_Id);
            this.tabpServerGeneral.Controls.Add(this.labelJezik_Id);
            this.tabpServerGeneral.Controls.Add(this.trackKposOff);
            this.tabpServerGeneral.Controls.Add(this.labelKposOff);
            this.tabpServerGeneral.Controls.Add(this.labelKposWpos);
            this.tabpServerGeneral.Controls.Add(this.numericKposSector);
            this.tabpServerGeneral.Controls.Add(this.labelKposSector);
            this.tabpServerGeneral.Controls.Add(this.checkKpos);
            this.tabpServerGeneral.Controls.Add(this.numericServerCompanyCode);
            this.tabpServerGeneral.Controls.Add(this.labelServerCompanyCode);
            this.tabpServerGeneral.Controls.Add(this.comboServerLogon);
            this.tabpServerGeneral.Controls.Add(this.labelServerLogon);
            this.tabpServerGeneral.Controls.Add(this.buttonServerInstanceName);
            this.tabpServerGeneral.Controls.Add(this.textServerInstanceName);
            this.tabpServerGeneral.Controls.Add(this.labelServerInstanceName);
            this.tabpServerGeneral.Location = new System.Drawing.Point(4, 23);
            this.tabpServerGeneral.Name = "tabpServerGeneral";
            this.tabpServerGeneral.Size = new System.Drawing.Size(592, 336);
            this.tabpServerGeneral.TabIndex = 0;
            this.tabpServerGeneral.Text = "General";
            // 
            // numericSifra_OJ
            // 
            this.numericSifra_OJ.Location = new System.Drawing.Point(271, 297);
            this.numericSifra_OJ.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.numericSifra_OJ.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericSifra_OJ.Name = "numericSifra_OJ";
            this.numericSifra_OJ.Size = new System.Drawing.Size(57, 20);
            this.numericSifra_OJ.TabIndex = 74;
            this.numericSifra_OJ.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericSifra_OJ.Visible = false;
            // 
            // labelSifra_OJ
            // 
            this.labelSifra_OJ.ForeColor = System.Drawing.Color.Navy;
            this.labelSifra_OJ.Location = new System.Drawing.Point(199, 297);
            this.labelSifra_OJ.Name = "labelSifra_OJ";
            this.labelSifra_OJ.Size = new System.Drawing.Size(68, 20);
            this.labelSifra_OJ.TabIndex = 84;
            this.labelSifra_OJ.Text = "Sifra_OJ:";
            this.labelSifra_OJ.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelSifra_OJ.Visible = false;
            // 
            // numericInterval_Slanja_Racuna
            // 
            this.numericInterval_Slanja_Racuna.Location = new System.Drawing.Point(513, 218);
            this.numericInterval_Slanja_Racuna.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.numericInterval_Slanja_Racuna.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericInterval_Slanja_Racuna.Name = "numericInterval_Slanja_Racuna";
            this.numericInterval_Slanja_Racuna.Size = new System.Drawing.Size(70, 20);
            this.numericInterval_Slanja_Racuna.TabIndex = 75;
            this.numericInterval_Slanja_Racuna.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericInterval_Slanja_Racuna.Visible = false;
            // 
            // labelInterval_Slanja_Racuna
            // 
            this.labelInterval_Slanja_Racuna.ForeColor = System.Drawing.Color.Navy;
            this.labelInterval_Slanja_Racuna.Location = new System.Drawing.Point(355, 218);
            this.labelInterval_Slanja_Racuna.Name = "labelInterval_Slanja_Racuna";
            this.labelInterval_Slanja_Racuna.Size = new System.Drawing.Size(138, 20);
            this.labelInterval_Slanja_Racuna.TabIndex = 82;
            this.labelInterval_Slanja_Racuna.Text = "Interval_Slanja_Racuna:";
            this.labelInterval_Slanja_Racuna.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelInterval_Slanja_Racuna.Visible = false;
            // 
            // numericTimeOutKonekcije
            // 
            this.numericTimeOutKonekcije.Location = new System.Drawing.Point(513, 297);
            this.numericTimeOutKonekcije.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.numericTimeOutKonekcije.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericTimeOutKonekcije.Name = "numericTimeOutKonekcije";
            this.numericTimeOutKonekcije.Size = new System.Drawing.Size(70, 20);
            this.numericTimeOutKonekcije.TabIndex = 78;
            this.numericTimeOutKonekcije.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericTimeOutKonekcije.Visible = false;
            // 
            // labelTimeOutKonekcije
            // 
            this.labelTimeOutKonekcije.ForeColor = System.Drawing.Color.Navy;
            this.labelTimeOutKonekcije.Location = new System.Drawing.Point(355, 297);
            this.labelTimeOutKonekcije.Name = "labelTimeOutKonekcije";
            this.labelTimeOutKonekcije.Size = new System.Drawing.Size(152, 20);
            this.labelTimeOutKonekcije.TabIndex = 80;
            this.labelTimeOutKonekcije.Text = "TimeOutKonekcije:";
            this.labelTimeOutKonekcije.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelTimeOutKonekcije.Visible = false;
            // 
            // numericInterval_AgentBackup
            // 
            this.numericInterval_AgentBackup.Location = new System.Drawing.Point(513, 270);
            this.numericInterval_AgentBackup.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.numericInterval_AgentBackup.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericInterval_AgentBackup.Name = "numericInterval_AgentBackup";
            this.numericInterval_AgentBackup.Size = new System.Drawing.Size(70, 20);
            this.numericInterval_AgentBackup.TabIndex = 77;
            this.numericInterval_AgentBackup.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericInterval_AgentBackup.Visible = false;
            // 
            // labelInterval_AgentBackup
            // 
            this.labelInterval_AgentBackup.ForeColor = System.Drawing.Color.Navy;
            this.labelInterval_AgentBackup.Location = new System.Drawing.Point(355, 270);
            this.labelInterval_AgentBackup.Name = "labelInterval_AgentBackup";
            this.labelInterval_AgentBackup.Size = new System.Drawing.Size(152, 20);
            this.labelInterval_AgentBackup.TabIndex = 78;
            this.labelInterval_AgentBackup.Text = "Interval_AgentBackup:";
            this.labelInterval_AgentBackup.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelInterval_AgentBackup.Visible = false;
            // 
            // numericInterval_Provera_Konekcije
            // 
            this.numericInterval_Provera_Konekcije.Location = new System.Drawing.Point(513, 244);
            this.numericInterval_Provera_Konekcije.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.numericInterval_Provera_Konekcije.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericInterval_Provera_Konekcije.Name = "numericInterval_Provera_Konekcije";
            this.numericInterval_Provera_Konekcije.Size = new System.Drawing.Size(70, 20);
            this.numericInterval_Provera_Konekcije.TabIndex = 76;
            this.numericInterval_Provera_Konekcije.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericInterval_Provera_Konekcije.Visible = false;
            // 
            // labelInterval_Provera_Konekcije
            // 
            this.labelInterval_Provera_Konekcije.ForeColor = System.Drawing.Color.Navy;
            this.labelInterval_Provera_Konekcije.Location = new System.Drawing.Point(355, 244);
            this.labelInterval_Provera_Konekcije.Name = "labelInterval_Provera_Konekcije";
            this.labelInterval_Provera_Konekcije.Size = new System.Drawing.Size(152, 20);
            this.labelInterval_Provera_Konekcije.TabIndex = 76;
            this.labelInterval_Provera_Konekcije.Text = "Interval_Provera_Konekcije:";
            this.labelInterval_Provera_Konekcije.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelInterval_Provera_Konekcije.Visible = false;
            // 
            // textDB_Password
            // 
            this.textDB_Password.ForeColor = System.Drawing.Color.Maroon;
            this.textDB_Password.Location = new System.Drawing.Point(112, 270);
            this.textDB_Password.MaxLength = 75;
            this.textDB_Password.Name = "textDB_Password";
            this.textDB_Password.Size = new System.Drawing.Size(216, 20);
            this.textDB_Password.TabIndex = 72;
            this.textDB_Password.Visible = false;
            // 
            // labelDB_Password
            // 
            this.labelDB_Password.ForeColor = System.Drawing.Color.Navy;
            this.labelDB_Password.Location = new System.Drawing.Point(4, 271);
            this.labelDB_Password.Name = "labelDB_Password";
            this.labelDB_Password.Size = new System.Drawing.Size(102, 19);
            this.labelDB_Password.TabIndex = 74;
            this.labelDB_Password.Text = "DB_Password:";
            this.labelDB_Password.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelDB_Password.Visible = false;
            // 
            // textDB_Username
            // 
            this.textDB_Username.ForeColor = System.Drawing.Color.Maroon;
            this.textDB_Username.Location = new System.Drawing.Point(112, 244);
            this.textDB_Username.MaxLength = 75;
            this.textDB_Username.Name = "textDB_Username";
            this.textDB_Username.Size = new System.Drawing.Size(216, 20);
            this.textDB_Username.TabIndex = 71;
            this.textDB_Username.Visible = false;
            // 
            // labelDB_Username
            // 
            this.labelDB_Username.ForeColor = System.Drawing.Color.Navy;
            this.labelDB_Username.Location = new System.Drawing.Point(4, 245);
            this.labelDB_Username.Name = "labelDB_Username";
            this.labelDB_Username.Size = new System.Drawing.Size(102, 19);
            this.labelDB_Username.TabIndex = 72;
            this.labelDB_Username.Text = "DB_Username:";
            this.labelDB_Username.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelDB_Username.Visible = false;
            // 
            // textDB_Server
            // 
            this.textDB_Server.ForeColor = System.Drawing.Color.Maroon;
            this.textDB_Server.Location = new System.Drawing.Point(112, 218);
            this.textDB_Server.MaxLength = 75;
            this.textDB_Server.Name = "textDB_Server";
            this.textDB_Server.Size = new System.Drawing.Size(216, 20);
            this.textDB_Server.TabIndex = 70;
            this.textDB_Server.Visible = false;
            // 
            // labelDB_Server
            // 
            this.labelDB_Server.ForeColor = System.Drawing.Color.Navy;
            this.labelDB_Server.Location = new System.Drawing.Point(4, 218);
            this.labelDB_Server.Name = "labelDB_Server";
            this.labelDB_Server.Size = new System.Drawing.Size(64, 19);
            this.labelDB_Server.TabIndex = 70;
            this.labelDB_Server.Text = "DB_Server:";
            this.labelDB_Server.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelDB_Server.Visible = false;
            // 
            // numericJezik_Id
            // 
            this.numericJezik_Id.Location = new System.Drawing.Point(112, 297);
            this.numericJezik_Id.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.numericJezik_Id.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericJezik_Id.Name = "numericJezik_Id";
            this.numericJezik_Id.Size = new System.Drawing.Size(57, 20);
            this.numericJezik_Id.TabIndex = 73;
            this.numericJezik_Id.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericJezik_Id.Visible = false;
            // 
            // labelJezik_Id
            // 
            this.labelJezik_Id.ForeColor = System.Drawing.Color.Navy;
            this.labelJezik_Id.Location = new System.Drawing.Point(4, 297);
            this.labelJezik_Id.Name = "labelJezik_Id";
            this.labelJezik_Id.Size = new System.Drawing.Size(58, 20);
            this.labelJezik_Id.TabIndex = 68;
            this.labelJezik_Id.Text = "Jezik_Id:";
            this.labelJezik_Id.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelJezik_Id.Visible = false;
            // 
            // trackKposOff
            // 
            this.trackKposOff.LargeChange = 20;
            this.trackKposOff.Location = new System.Drawing.Point(74, 167);
            this.trackKposOff.Maximum = 99;
            this.trackKposOff.Minimum = 10;
            this.trackKposOff.Name = "trackKposOff";
            this.trackKposOff.Size = new System.Drawing.Size(390, 45);
            this.trackKposOff.TabIndex = 67;
            this.trackKposOff.TickFrequency = 3;
            this.trackKposOff.Value = 99;
            this.trackKposOff.Visible = false;
            this.trackKposOff.Scroll += new System.EventHandler(this.trackKposOff_Scroll);
            this.trackKposOff.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trackKposOff_MouseDown);
            this.trackKposOff.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackKposOff_MouseUp);
            // 
            // labelKposOff
            // 
            this.labelKposOff.ForeColor = System.Drawing.Color.Black;
            this.labelKposOff.Location = new System.Drawing.Point(10, 167);
            this.labelKposOff.Name = "labelKposOff";
            this.labelKposOff.Size = new System.Drawing.Size(64, 20);
            this.labelKposOff.TabIndex = 66;
            this.labelKposOff.Text = "Max Rabat:";
            this.labelKposOff.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelKposOff.Visible = false;
            // 
            // labelKposWpos
            // 
            this.labelKposWpos.ForeColor = System.Drawing.Color.DimGray;
            this.labelKposWpos.Location = new System.Drawing.Point(222, 111);
            this.labelKposWpos.Name = "labelKposWpos";
            this.labelKposWpos.Size = new System.Drawing.Size(240, 20);
            this.labelKposWpos.TabIndex = 65;
            this.labelKposWpos.Text = "Wpos&Spos Disabled";
            this.labelKposWpos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelKposWpos.UseMnemonic = false;
            this.labelKposWpos.Visible = false;
            // 
            // numericKposSector
            // 
            this.numericKposSector.ForeColor = System.Drawing.Color.Black;
            this.numericKposSector.Location = new System.Drawing.Point(74, 139);
            this.numericKposSector.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.numericKposSector.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericKposSector.Name = "numericKposSector";
            this.numericKposSector.Size = new System.Drawing.Size(390, 20);
            this.numericKposSector.TabIndex = 61;
            this.numericKposSector.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericKposSector.Visible = false;
            // 
            // labelKposSector
            // 
            this.labelKposSector.ForeColor = System.Drawing.Color.Black;
            this.labelKposSector.Location = new System.Drawing.Point(10, 139);
            this.labelKposSector.Name = "labelKposSector";
            this.labelKposSector.Size = new System.Drawing.Size(64, 20);
            this.labelKposSector.TabIndex = 60;
            this.labelKposSector.Text = "Sector:";
            this.labelKposSector.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelKposSector.Visible = false;
            // 
            // checkKpos
            // 
            this.checkKpos.ForeColor = System.Drawing.Color.Maroon;
            this.checkKpos.Location = new System.Drawing.Point(10, 111);
            this.checkKpos.Name = "checkKpos";
            this.checkKpos.Size = new System.Drawing.Size(138, 20);
            this.checkKpos.TabIndex = 52;
            this.checkKpos.Text = "Kpos2 Enabled";
            this.checkKpos.CheckedChanged += new System.EventHandler(this.checkKpos_CheckedChanged);
            // 
            // numericServerCompanyCode
            // 
            this.numericServerCompanyCode.Enabled = false;
            this.numericServerCompanyCode.Location = new System.Drawing.Point(74, 73);
            this.numericServerCompanyCode.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericServerCompanyCode.Name = "numericServerCompanyCode";
            this.numericServerCompanyCode.Size = new System.Drawing.Size(390, 20);
            this.numericServerCompanyCode.TabIndex = 51;
            this.numericServerCompanyCode.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelServerCompanyCode
            // 
            this.labelServerCompanyCode.Enabled = false;
            this.labelServerCompanyCode.Location = new System.Drawing.Point(10, 73);
            this.labelServerCompanyCode.Name = "labelServerCompanyCode";
            this.labelServerCompanyCode.Size = new System.Drawing.Size(64, 20);
            this.labelServerCompanyCode.TabIndex = 50;
            this.labelServerCompanyCode.Text = "Unit:";
            this.labelServerCompanyCode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboServerLogon
            // 
            this.comboServerLogon.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboServerLogon.Enabled = false;
            this.comboServerLogon.Location = new System.Drawing.Point(74, 45);
            this.comboServerLogon.Name = "comboServerLogon";
            this.comboServerLogon.Size = new System.Drawing.Size(390, 22);
            this.comboServerLogon.TabIndex = 49;
            // 
            // labelServerLogon
            // 
            this.labelServerLogon.Enabled = false;
            this.labelServerLogon.Location = new System.Drawing.Point(10, 45);
            this.labelServerLogon.Name = "labelServerLogon";
            this.labelServerLogon.Size = new System.Drawing.Size(64, 20);
            this.labelServerLogon.TabIndex = 48;
            this.labelServerLogon.Text = "Logon:";
            this.labelServerLogon.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonServerInstanceName
            // 
            this.buttonServerInstanceName.Enabled = false;
            this.buttonServerInstanceName.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonServerInstanceName.ForeColor = System.Drawing.Color.Maroon;
            this.buttonServerInstanceName.Location = new System.Drawing.Point(438, 18);
            this.buttonServerInstanceName.Name = "buttonServerInstanceName";
            this.buttonServerInstanceName.Size = new System.Drawing.Size(24, 19);
            this.buttonServerInstanceName.TabIndex = 47;
            this.buttonServerInstanceName.Text = "...";
            this.buttonServerInstanceName.Click += new System.EventHandler(this.buttonServerPoint_Click);
            // 
            // textServerInstanceName
            // 
            this.textServerInstanceName.ForeColor = System.Drawing.Color.Maroon;
            this.textServerInstanceName.Location = new System.Drawing.Point(74, 18);
            this.textServerInstanceName.MaxLength = 50;
            this.textServerInstanceName.Name = "textServerInstanceName";
            this.textServerInstanceName.Size = new System.Drawing.Size(356, 20);
            this.textServerInstanceName.TabIndex = 46;
            this.textServerInstanceName.TextChanged += new System.EventHandler(this.textServerPoint_TextChanged);
            // 
            // labelServerInstanceName
            // 
            this.labelServerInstanceName.ForeColor = System.Drawing.Color.Maroon;
            this.labelServerInstanceName.Location = new System.Drawing.Point(10, 18);
            this.labelServerInstanceName.Name = "labelServerInstanceName";
            this.labelServerInstanceName.Size = new System.Drawing.Size(64, 19);
            this.labelServerInstanceName.TabIndex = 45;
            this.labelServerInstanceName.Text = "Point:";
            this.labelServerInstanceName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabpServerAgent
            // 
            this.tabpServerAgent.Controls.Add(this.comboServerAgentIp);
            this.tabpServerAgent.Controls.Add(this.labelServerAgentIp);
            this.tabpServerAgent.Controls.Add(this.panelServerAgent);
            this.tabpServerAgent.Location = new System.Drawing.Point(4, 22);
            this.tabpServerAgent.Name = "tabpServerAgent";
            this.tabpServerAgent.Size = new System.Drawing.Size(592, 337);
            this.tabpServerAgent.TabIndex = 1;
            this.tabpServerAgent.Text = "Replicator Agent";
            // 
            // comboServerAgentIp
            // 
            this.comboServerAgentIp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboServerAgentIp.FormattingEnabled = true;
            this.comboServerAgentIp.Location = new System.Drawing.Point(71, 15);
            this.comboServerAgentIp.Name = "comboServerAgentIp";
            this.comboServerAgentIp.Size = new System.Drawing.Size(240, 22);
            this.comboServerAgentIp.TabIndex = 105;
            // 
            // labelServerAgentIp
            // 
            this.labelServerAgentIp.Location = new System.Drawing.Point(11, 14);
            this.labelServerAgentIp.Name = "labelServerAgentIp";
            this.labelServerAgentIp.Size = new System.Drawing.Size(54, 19);
            this.labelServerAgentIp.TabIndex = 106;
            this.labelServerAgentIp.Text = "IP adresa";
            this.labelServerAgentIp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelServerAgent
            // 
            this.panelServerAgent.Controls.Add(this.labelAgentClear);
            this.panelServerAgent.Controls.Add(this.buttonAgentClear);
            this.panelServerAgent.Controls.Add(this.labelAgent9);
            this.panelServerAgent.Controls.Add(this.buttonAgent9);
            this.panelServerAgent.Controls.Add(this.numericAgent9);
            this.panelServerAgent.Controls.Add(this.labelAgent8);
            this.panelServerAgent.Controls.Add(this.buttonAgent8);
            this.panelServerAgent.Controls.Add(this.numericAgent8);
            this.panelServerAgent.Controls.Add(this.labelAgent7);
            this.panelServerAgent.Controls.Add(this.buttonAgent7);
            this.panelServerAgent.Controls.Add(this.numericAgent7);
            this.panelServerAgent.Controls.Add(this.labelAgent6);
            this.panelServerAgent.Controls.Add(this.buttonAgent6);
            this.panelServerAgent.Controls.Add(this.numericAgent6);
            this.panelServerAgent.Controls.Add(this.labelAgent5);
            this.panelServerAgent.Controls.Add(this.buttonAgent5);
            this.panelServerAgent.Controls.Add(this.numericAgent5);
            this.panelServerAgent.Controls.Add(this.buttonAgent4);
            this.panelServerAgent.Controls.Add(this.numericAgent4);
            this.panelServerAgent.Controls.Add(this.buttonAgent3);
            this.panelServerAgent.Controls.Add(this.numericAgent3);
            this.panelServerAgent.Controls.Add(this.buttonAgent2);
            this.panelServerAgent.Controls.Add(this.numericAgent2);
            this.panelServerAgent.Controls.Add(this.buttonAgent1);
            this.panelServerAgent.Controls.Add(this.numericAgent1);
            this.panelServerAgent.Controls.Add(this.checkAgent9);
            this.panelServerAgent.Controls.Add(this.checkAgent8);
            this.panelServerAgent.Controls.Add(this.checkAgent7);
            this.panelServerAgent.Controls.Add(this.checkAgent6);
            this.panelServerAgent.Controls.Add(this.checkAgent5);
            this.panelServerAgent.Controls.Add(this.checkAgent4);
            this.panelServerAgent.Controls.Add(this.checkAgent3);
            this.panelServerAgent.Controls.Add(this.checkAgent2);
            this.panelServerAgent.Controls.Add(this.checkAgent1);
            this.panelServerAgent.Location = new System.Drawing.Point(0, 40);
            this.panelServerAgent.Name = "panelServerAgent";
            this.panelServerAgent.Size = new System.Drawing.Size(472, 302);
            this.panelServerAgent.TabIndex = 0;
            // 
            // labelAgentClear
            // 
            this.labelAgentClear.ForeColor = System.Drawing.Color.Maroon;
            this.labelAgentClear.Location = new System.Drawing.Point(40, 269);
            this.labelAgentClear.Name = "labelAgentClear";
            this.labelAgentClear.Size = new System.Drawing.Size(168, 20);
            this.labelAgentClear.TabIndex = 104;
            this.labelAgentClear.Text = "Clear Agent Tasks History";
            this.labelAgentClear.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelAgentClear.Visible = false;
            // 
            // buttonAgentClear
            // 
            this.buttonAgentClear.BackColor = System.Drawing.Color.Brown;
            this.buttonAgentClear.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonAgentClear.ForeColor = System.Drawing.Color.White;
            this.buttonAgentClear.Location = new System.Drawing.Point(11, 269);
            this.buttonAgentClear.Name = "buttonAgentClear";
            this.buttonAgentClear.Size = new System.Drawing.Size(24, 20);
            this.buttonAgentClear.TabIndex = 103;
            this.buttonAgentClear.Text = "...";
            this.buttonAgentClear.UseVisualStyleBackColor = false;
            this.buttonAgentClear.Visible = false;
            this.buttonAgentClear.Click += new System.EventHandler(this.buttonAgentClear_Click);
            // 
            // labelAgent9
            // 
            this.labelAgent9.ForeColor = System.Drawing.Color.Maroon;
            this.labelAgent9.Location = new System.Drawing.Point(315, 232);
            this.labelAgent9.Name = "labelAgent9";
            this.labelAgent9.Size = new System.Drawing.Size(40, 20);
            this.labelAgent9.TabIndex = 102;
            this.labelAgent9.Text = "30";
            this.labelAgent9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonAgent9
            // 
            this.buttonAgent9.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonAgent9.ForeColor = System.Drawing.Color.Maroon;
            this.buttonAgent9.Location = new System.Drawing.Point(439, 232);
            this.buttonAgent9.Name = "buttonAgent9";
            this.buttonAgent9.Size = new System.Drawing.Size(24, 20);
            this.buttonAgent9.TabIndex = 101;
            this.buttonAgent9.Text = "...";
            this.buttonAgent9.Click += new System.EventHandler(this.buttonAgent9_Click);
            // 
            // numericAgent9
            // 
            this.numericAgent9.Enabled = false;
            this.numericAgent9.Location = new System.Drawing.Point(251, 232);
            this.numericAgent9.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.numericAgent9.Minimum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.numericAgent9.Name = "numericAgent9";
            this.numericAgent9.Size = new System.Drawing.Size(60, 20);
            this.numericAgent9.TabIndex = 100;
            this.numericAgent9.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // labelAgent8
            // 
            this.labelAgent8.ForeColor = System.Drawing.Color.Maroon;
            this.labelAgent8.Location = new System.Drawing.Point(315, 204);
            this.labelAgent8.Name = "labelAgent8";
            this.labelAgent8.Size = new System.Drawing.Size(40, 20);
            this.labelAgent8.TabIndex = 99;
            this.labelAgent8.Text = "60";
            this.labelAgent8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonAgent8
            // 
            this.buttonAgent8.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonAgent8.ForeColor = System.Drawing.Color.Maroon;
            this.buttonAgent8.Location = new System.Drawing.Point(439, 204);
            this.buttonAgent8.Name = "buttonAgent8";
            this.buttonAgent8.Size = new System.Drawing.Size(24, 20);
            this.buttonAgent8.TabIndex = 98;
            this.buttonAgent8.Text = "...";
            this.buttonAgent8.Click += new System.EventHandler(this.buttonAgent8_Click);
            // 
            // numericAgent8
            // 
            this.numericAgent8.Enabled = false;
            this.numericAgent8.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.numericAgent8.Location = new System.Drawing.Point(251, 204);
            this.numericAgent8.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.numericAgent8.Name = "numericAgent8";
            this.numericAgent8.Size = new System.Drawing.Size(60, 20);
            this.numericAgent8.TabIndex = 97;
            this.numericAgent8.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            // 
            // labelAgent7
            // 
            this.labelAgent7.ForeColor = System.Drawing.Color.Maroon;
            this.labelAgent7.Location = new System.Drawing.Point(315, 176);
            this.labelAgent7.Name = "labelAgent7";
            this.labelAgent7.Size = new System.Drawing.Size(40, 20);
            this.labelAgent7.TabIndex = 96;
            this.labelAgent7.Text = "15";
            this.labelAgent7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonAgent7
            // 
            this.buttonAgent7.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonAgent7.ForeColor = System.Drawing.Color.Maroon;
            this.buttonAgent7.Location = new System.Drawing.Point(439, 176);
            this.buttonAgent7.Name = "buttonAgent7";
            this.buttonAgent7.Size = new System.Drawing.Size(24, 20);
            this.buttonAgent7.TabIndex = 95;
            this.buttonAgent7.Text = "...";
            this.buttonAgent7.Click += new System.EventHandler(this.buttonAgent7_Click);
            // 
            // numericAgent7
            // 
            this.numericAgent7.Enabled = false;
            this.numericAgent7.Location = new System.Drawing.Point(251, 176);
            this.numericAgent7.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.numericAgent7.Minimum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.numericAgent7.Name = "numericAgent7";
            this.numericAgent7.Size = new System.Drawing.Size(60, 20);
            this.numericAgent7.TabIndex = 94;
            this.numericAgent7.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
            // 
            // labelAgent6
            // 
            this.labelAgent6.ForeColor = System.Drawing.Color.Maroon;
            this.labelAgent6.Location = new System.Drawing.Point(315, 149);
            this.labelAgent6.Name = "labelAgent6";
            this.labelAgent6.Size = new System.Drawing.Size(40, 19);
            this.labelAgent6.TabIndex = 93;
            this.labelAgent6.Text = "15";
            this.labelAgent6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonAgent6
            // 
            this.buttonAgent6.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonAgent6.ForeColor = System.Drawing.Color.Maroon;
            this.buttonAgent6.Location = new System.Drawing.Point(439, 149);
            this.buttonAgent6.Name = "buttonAgent6";
            this.buttonAgent6.Size = new System.Drawing.Size(24, 19);
            this.buttonAgent6.TabIndex = 92;
            this.buttonAgent6.Text = "...";
            this.buttonAgent6.Click += new System.EventHandler(this.buttonAgent6_Click);
            // 
            // numericAgent6
            // 
            this.numericAgent6.Enabled = false;
            this.numericAgent6.Location = new System.Drawing.Point(251, 149);
            this.numericAgent6.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.numericAgent6.Minimum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.numericAgent6.Name = "numericAgent6";
            this.numericAgent6.Size = new System.Drawing.Size(60, 20);
            this.numericAgent6.TabIndex = 91;
            this.numericAgent6.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
            // 
            // labelAgent5
            // 
            this.labelAgent5.ForeColor = System.Drawing.Color.Maroon;
            this.labelAgent5.Location = new System.Drawing.Point(315, 121);
            this.labelAgent5.Name = "labelAgent5";
            this.labelAgent5.Size = new System.Drawing.Size(40, 19);
            this.labelAgent5.TabIndex = 90;
            this.labelAgent5.Text = "15";
            this.labelAgent5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonAgent5
            // 
            this.buttonAgent5.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonAgent5.ForeColor = System.Drawing.Color.Maroon;
            this.buttonAgent5.Location = new System.Drawing.Point(439, 121);
            this.buttonAgent5.Name = "buttonAgent5";
            this.buttonAgent5.Size = new System.Drawing.Size(24, 19);
            this.buttonAgent5.TabIndex = 89;
            this.buttonAgent5.Text = "...";
            this.buttonAgent5.Click += new System.EventHandler(this.buttonAgent5_Click);
            // 
            // numericAgent5
            // 
            this.numericAgent5.Enabled = false;
            this.numericAgent5.Location = new System.Drawing.Point(251, 121);
            this.numericAgent5.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.numericAgent5.Minimum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.numericAgent5.Name = "numericAgent5";
            this.numericAgent5.Size = new System.Drawing.Size(60, 20);
            this.numericAgent5.TabIndex = 88;
            this.numericAgent5.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
            // 
            // buttonAgent4
            // 
            this.buttonAgent4.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonAgent4.ForeColor = System.Drawing.Color.Maroon;
            this.buttonAgent4.Location = new System.Drawing.Point(439, 93);
            this.buttonAgent4.Name = "buttonAgent4";
            this.buttonAgent4.Size = new System.Drawing.Size(24, 19);
            this.buttonAgent4.TabIndex = 86;
            this.buttonAgent4.Text = "...";
            this.buttonAgent4.Click += new System.EventHandler(this.buttonAgent4_Click);
            // 
            // numericAgent4
            // 
            this.numericAgent4.Enabled = false;
            this.numericAgent4.Location = new System.Drawing.Point(251, 93);
            this.numericAgent4.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.numericAgent4.Minimum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.numericAgent4.Name = "numericAgent4";
            this.numericAgent4.Size = new System.Drawing.Size(60, 20);
            this.numericAgent4.TabIndex = 85;
            this.numericAgent4.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // buttonAgent3
            // 
            this.buttonAgent3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonAgent3.ForeColor = System.Drawing.Color.Maroon;
            this.buttonAgent3.Location = new System.Drawing.Point(439, 65);
            this.buttonAgent3.Name = "buttonAgent3";
            this.buttonAgent3.Size = new System.Drawing.Size(24, 19);
            this.buttonAgent3.TabIndex = 83;
            this.buttonAgent3.Text = "...";
            this.buttonAgent3.Click += new System.EventHandler(this.buttonAgent3_Click);
            // 
            // numericAgent3
            // 
            this.numericAgent3.Enabled = false;
            this.numericAgent3.Location = new System.Drawing.Point(251, 65);
            this.numericAgent3.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.numericAgent3.Minimum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.numericAgent3.Name = "numericAgent3";
            this.numericAgent3.Size = new System.Drawing.Size(60, 20);
            this.numericAgent3.TabIndex = 82;
            this.numericAgent3.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // buttonAgent2
            // 
            this.buttonAgent2.Enabled = false;
            this.buttonAgent2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonAgent2.ForeColor = System.Drawing.Color.Maroon;
            this.buttonAgent2.Location = new System.Drawing.Point(439, 37);
            this.buttonAgent2.Name = "buttonAgent2";
            this.buttonAgent2.Size = new System.Drawing.Size(24, 20);
            this.buttonAgent2.TabIndex = 80;
            this.buttonAgent2.Text = "...";
            this.buttonAgent2.Click += new System.EventHandler(this.buttonAgent2_Click);
            // 
            // numericAgent2
            // 
            this.numericAgent2.Enabled = false;
            this.numericAgent2.Location = new System.Drawing.Point(251, 37);
            this.numericAgent2.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.numericAgent2.Name = "numericAgent2";
            this.numericAgent2.Size = new System.Drawing.Size(60, 20);
            this.numericAgent2.TabIndex = 79;
            // 
            // buttonAgent1
            // 
            this.buttonAgent1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonAgent1.ForeColor = System.Drawing.Color.Maroon;
            this.buttonAgent1.Location = new System.Drawing.Point(439, 9);
            this.buttonAgent1.Name = "buttonAgent1";
            this.buttonAgent1.Size = new System.Drawing.Size(24, 20);
            this.buttonAgent1.TabIndex = 77;
            this.buttonAgent1.Text = "...";
            this.buttonAgent1.Click += new System.EventHandler(this.buttonAgent1_Click);
            // 
            // numericAgent1
            // 
            this.numericAgent1.Enabled = false;
            this.numericAgent1.Location = new System.Drawing.Point(251, 9);
            this.numericAgent1.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.numericAgent1.Minimum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.numericAgent1.Name = "numericAgent1";
            this.numericAgent1.Size = new System.Drawing.Size(60, 20);
            this.numericAgent1.TabIndex = 76;
            this.numericAgent1.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // checkAgent9
            // 
            this.checkAgent9.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkAgent9.Location = new System.Drawing.Point(11, 232);
            this.checkAgent9.Name = "checkAgent9";
            this.checkAgent9.Size = new System.Drawing.Size(220, 20);
            this.checkAgent9.TabIndex = 75;
            this.checkAgent9.Text = "[9] - Backup";
            this.checkAgent9.CheckedChanged += new System.EventHandler(this.checkAgent9_CheckedChanged);
            // 
            // checkAgent8
            // 
            this.checkAgent8.Enabled = false;
            this.checkAgent8.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkAgent8.Location = new System.Drawing.Point(11, 204);
            this.checkAgent8.Name = "checkAgent8";
            this.checkAgent8.Size = new System.Drawing.Size(220, 20);
            this.checkAgent8.TabIndex = 74;
            this.checkAgent8.Text = "[8] - Prenos: korisničke sesije";
            this.checkAgent8.CheckedChanged += new System.EventHandler(this.checkAgent8_CheckedChanged);
            // 
            // checkAgent7
            // 
            this.checkAgent7.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkAgent7.Location = new System.Drawing.Point(11, 176);
            this.checkAgent7.Name = "checkAgent7";
            this.checkAgent7.Size = new System.Drawing.Size(220, 20);
            this.checkAgent7.TabIndex = 73;
            this.checkAgent7.Text = "[7] - Prenos: kolekcije";
            this.checkAgent7.CheckedChanged += new System.EventHandler(this.checkAgent7_CheckedChanged);
            // 
            // checkAgent6
            // 
            this.checkAgent6.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkAgent6.Location = new System.Drawing.Point(11, 149);
            this.checkAgent6.Name = "checkAgent6";
            this.checkAgent6.Size = new System.Drawing.Size(220, 19);
            this.checkAgent6.TabIndex = 72;
            this.checkAgent6.Text = "[6] - Prenos: ostali oblici plaćanja";
            this.checkAgent6.CheckedChanged += new System.EventHandler(this.checkAgent6_CheckedChanged);
            // 
            // checkAgent5
            // 
            this.checkAgent5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkAgent5.Location = new System.Drawing.Point(11, 121);
            this.checkAgent5.Name = "checkAgent5";
            this.checkAgent5.Size = new System.Drawing.Size(220, 19);
            this.checkAgent5.TabIndex = 71;
            this.checkAgent5.Text = "[5] - Prenos: računi";
            this.checkAgent5.CheckedChanged += new System.EventHandler(this.checkAgent5_CheckedChanged);
            // 
            // checkAgent4
            // 
            this.checkAgent4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkAgent4.Location = new System.Drawing.Point(11, 93);
            this.checkAgent4.Name = "checkAgent4";
            this.checkAgent4.Size = new System.Drawing.Size(220, 19);
            this.checkAgent4.TabIndex = 70;
            this.checkAgent4.Text = "[4] - Katalog: sistemske i ostale tabele";
            this.checkAgent4.CheckedChanged += new System.EventHandler(this.checkAgent4_CheckedChanged);
            // 
            // checkAgent3
            // 
            this.checkAgent3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkAgent3.Location = new System.Drawing.Point(11, 65);
            this.checkAgent3.Name = "checkAgent3";
            this.checkAgent3.Size = new System.Drawing.Size(220, 19);
            this.checkAgent3.TabIndex = 69;
            this.checkAgent3.Text = "[3] - Katalog: pos matični podaci";
            this.checkAgent3.CheckedChanged += new System.EventHandler(this.checkAgent3_CheckedChanged);
            // 
            // checkAgent2
            // 
            this.checkAgent2.Enabled = false;
            this.checkAgent2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkAgent2.Location = new System.Drawing.Point(11, 37);
            this.checkAgent2.Name = "checkAgent2";
            this.checkAgent2.Size = new System.Drawing.Size(220, 20);
            this.checkAgent2.TabIndex = 68;
            this.checkAgent2.Text = "[2] - Katalog: porezi i cene";
            this.checkAgent2.CheckedChanged += new System.EventHandler(this.checkAgent2_CheckedChanged);
            // 
            // checkAgent1
            // 
            this.checkAgent1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkAgent1.Location = new System.Drawing.Point(11, 9);
            this.checkAgent1.Name = "checkAgent1";
            this.checkAgent1.Size = new System.Drawing.Size(220, 20);
            this.checkAgent1.TabIndex = 67;
            this.checkAgent1.Text = "[1] - Katalog: artikli";
            this.checkAgent1.CheckedChanged += new System.EventHandler(this.checkAgent1_CheckedChanged);
            // 
            // labelServer
            // 
            this.labelServer.Enabled = false;
            this.labelServer.Location = new System.Drawing.Point(262, 18);
            this.labelServer.Name = "labelServer";
            this.labelServer.Size = new System.Drawing.Size(64, 19);
            this.labelServer.TabIndex = 22;
            this.labelServer.Text = "Model:";
            this.labelServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelServer.UseMnemonic = false;
            this.labelServer.Visible = false;
            // 
            // comboServerType
            // 
            this.comboServerType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboServerType.ForeColor = System.Drawing.Color.Black;
            this.comboServerType.Items.AddRange(new object[] {
            "SQL Server"});
            this.comboServerType.Location = new System.Drawing.Point(326, 18);
            this.comboServerType.Name = "comboServerType";
            this.comboServerType.Size = new System.Drawing.Size(144, 22);
            this.comboServerType.TabIndex = 21;
            this.comboServerType.SelectedIndexChanged += new System.EventHandler(this.comboServerType_SelectedIndexChanged);
            // 
            // checkServer
            // 
            this.checkServer.ForeColor = System.Drawing.Color.Maroon;
            this.checkServer.Location = new System.Drawing.Point(16, 18);
            this.checkServer.Name = "checkServer";
            this.checkServer.Size = new System.Drawing.Size(138, 19);
            this.checkServer.TabIndex = 4;
            this.checkServer.Text = "Server Exist";
            this.checkServer.CheckedChanged += new System.EventHandler(this.checkServer_CheckedChanged);
            // 
            // tabpPrinter
            // 
            this.tabpPrinter.Controls.Add(this.btnAdditionalConfiguration);
            this.tabpPrinter.Controls.Add(this.lbThermalPrinterID);
            this.tabpPrinter.Controls.Add(this.comboPaperSize);
            this.tabpPrinter.Controls.Add(this.labelPaperSize);
            this.tabpPrinter.Controls.Add(this.checkTraining);
            this.tabpPrinter.Controls.Add(this.comboProtocolType);
            this.tabpPrinter.Controls.Add(this.labelProtocolType);
            this.tabpPrinter.Controls.Add(this.labelFiscalizationServicePath);
            this.tabpPrinter.Controls.Add(this.textFiscalizationServicePath);
            this.tabpPrinter.Controls.Add(this.comboPrinterBaudRate);
            this.tabpPrinter.Controls.Add(this.labelPrinterBaudRate);
            this.tabpPrinter.Controls.Add(this.comboDisplayPort);
            this.tabpPrinter.Controls.Add(this.labelDisplayPort);
            this.tabpPrinter.Controls.Add(this.checkPrinterDisplay);
            this.tabpPrinter.Controls.Add(this.comboPrinterModel);
            this.tabpPrinter.Controls.Add(this.labelPrinterModel);
            this.tabpPrinter.Controls.Add(this.holderPrinter);
            this.tabpPrinter.Controls.Add(this.buttonPrinter);
            this.tabpPrinter.Controls.Add(this.comboPrinterPort);
            this.tabpPrinter.Controls.Add(this.textPrinterPath);
            this.tabpPrinter.Controls.Add(this.labelPrinterPort);
            this.tabpPrinter.Controls.Add(this.labelPrinterPath);
            this.tabpPrinter.Location = new System.Drawing.Point(4, 22);
            this.tabpPrinter.Name = "tabpPrinter";
            this.tabpPrinter.Size = new System.Drawing.Size(604, 455);
            this.tabpPrinter.TabIndex = 2;
            this.tabpPrinter.Text = "Printer";
            // 
            // comboPaperSize
            // 
            this.comboPaperSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPaperSize.ForeColor = System.Drawing.Color.Maroon;
            this.comboPaperSize.FormattingEnabled = true;
            this.comboPaperSize.Location = new System.Drawing.Point(492, 132);
            this.comboPaperSize.Name = "comboPaperSize";
            this.comboPaperSize.Size = new System.Drawing.Size(102, 22);
            this.comboPaperSize.TabIndex = 59;
            this.comboPaperSize.Visible = false;
            // 
            // labelPaperSize
            // 
            this.labelPaperSize.ForeColor = System.Drawing.Color.Maroon;
            this.labelPaperSize.Location = new System.Drawing.Point(411, 135);
            this.labelPaperSize.Name = "labelPaperSize";
            this.labelPaperSize.Size = new System.Drawing.Size(66, 15);
            this.labelPaperSize.TabIndex = 58;
            this.labelPaperSize.Text = "Paper size:";
            this.labelPaperSize.Visible = false;
            // 
            // checkTraining
            // 
            this.checkTraining.AutoSize = true;
            this.checkTraining.ForeColor = System.Drawing.Color.Maroon;
            this.checkTraining.Location = new System.Drawing.Point(300, 134);
            this.checkTraining.Name = "checkTraining";
            this.checkTraining.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.checkTraining.Size = new System.Drawing.Size(64, 18);
            this.checkTraining.TabIndex = 57;
            this.checkTraining.Text = "Training";
            this.checkTraining.UseVisualStyleBackColor = true;
            this.checkTraining.Visible = false;
            this.checkTraining.CheckedChanged += new System.EventHandler(this.checkTraining_CheckedChanged);
            // 
            // comboProtocolType
            // 
            this.comboProtocolType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboProtocolType.ForeColor = System.Drawing.Color.Maroon;
            this.comboProtocolType.FormattingEnabled = true;
            this.comboProtocolType.Location = new System.Drawing.Point(200, 132);
            this.comboProtocolType.Name = "comboProtocolType";
            this.comboProtocolType.Size = new System.Drawing.Size(55, 22);
            this.comboProtocolType.TabIndex = 56;
            this.comboProtocolType.Visible = false;
            this.comboProtocolType.SelectedIndexChanged += new System.EventHandler(this.comboProtocolType_SelectedIndexChanged);
            // 
            // labelProtocolType
            // 
            this.labelProtocolType.ForeColor = System.Drawing.Color.Maroon;
            this.labelProtocolType.Location = new System.Drawing.Point(130, 135);
            this.labelProtocolType.Name = "labelProtocolType";
            this.labelProtocolType.Size = new System.Drawing.Size(80, 15);
            this.labelProtocolType.TabIndex = 55;
            this.labelProtocolType.Text = "Protocol:";
            this.labelProtocolType.Visible = false;
            // 
            // btnAdditionalConfiguration
            // 
            this.btnAdditionalConfiguration.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnAdditionalConfiguration.ForeColor = System.Drawing.Color.DimGray;
            this.btnAdditionalConfiguration.Location = new System.Drawing.Point(491, 2);
            this.btnAdditionalConfiguration.Name = "btnAdditionalConfiguration";
            this.btnAdditionalConfiguration.Size = new System.Drawing.Size(102, 41);
            this.btnAdditionalConfiguration.TabIndex = 61;
            this.btnAdditionalConfiguration.TabStop = false;
            this.btnAdditionalConfiguration.Text = "Dodatne konfiguracije";
            this.btnAdditionalConfiguration.Visible = false;
            this.btnAdditionalConfiguration.Click += new System.EventHandler(this.btnAdditionalConfiguration_Click);
            // 
            // comboPrinterBaudRate
            // 
            this.comboPrinterBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPrinterBaudRate.ForeColor = System.Drawing.Color.Black;
            this.comboPrinterBaudRate.Location = new System.Drawing.Point(335, 45);
            this.comboPrinterBaudRate.Name = "comboPrinterBaudRate";
            this.comboPrinterBaudRate.Size = new System.Drawing.Size(100, 22);
            this.comboPrinterBaudRate.TabIndex = 52;
            this.comboPrinterBaudRate.Visible = false;
            // 
            // labelPrinterBaudRate
            // 
            this.labelPrinterBaudRate.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelPrinterBaudRate.ForeColor = System.Drawing.Color.Maroon;
            this.labelPrinterBaudRate.Location = new System.Drawing.Point(266, 45);
            this.labelPrinterBaudRate.Name = "labelPrinterBaudRate";
            this.labelPrinterBaudRate.Size = new System.Drawing.Size(64, 20);
            this.labelPrinterBaudRate.TabIndex = 51;
            this.labelPrinterBaudRate.Text = "Baud rate:";
            this.labelPrinterBaudRate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelPrinterBaudRate.UseMnemonic = false;
            this.labelPrinterBaudRate.Visible = false;
            // 
            // comboDisplayPort
            // 
            this.comboDisplayPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboDisplayPort.ForeColor = System.Drawing.Color.Maroon;
            this.comboDisplayPort.FormattingEnabled = true;
            this.comboDisplayPort.Location = new System.Drawing.Point(200, 74);
            this.comboDisplayPort.Name = "comboDisplayPort";
            this.comboDisplayPort.Size = new System.Drawing.Size(270, 22);
            this.comboDisplayPort.TabIndex = 50;
            // 
            // labelDisplayPort
            // 
            this.labelDisplayPort.ForeColor = System.Drawing.Color.Maroon;
            this.labelDisplayPort.Location = new System.Drawing.Point(94, 77);
            this.labelDisplayPort.Name = "labelDisplayPort";
            this.labelDisplayPort.Size = new System.Drawing.Size(90, 19);
            this.labelDisplayPort.TabIndex = 49;
            this.labelDisplayPort.Text = "Port (display):";
            // 
            // checkPrinterDisplay
            // 
            this.checkPrinterDisplay.AutoSize = true;
            this.checkPrinterDisplay.ForeColor = System.Drawing.Color.Maroon;
            this.checkPrinterDisplay.Location = new System.Drawing.Point(17, 74);
            this.checkPrinterDisplay.Name = "checkPrinterDisplay";
            this.checkPrinterDisplay.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.checkPrinterDisplay.Size = new System.Drawing.Size(61, 18);
            this.checkPrinterDisplay.TabIndex = 48;
            this.checkPrinterDisplay.Text = "Display";
            this.checkPrinterDisplay.UseVisualStyleBackColor = true;
            this.checkPrinterDisplay.CheckedChanged += new System.EventHandler(this.checkPrinterDisplay_CheckedChanged);
            // 
            // comboPrinterModel
            // 
            this.comboPrinterModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPrinterModel.Enabled = false;
            this.comboPrinterModel.ForeColor = System.Drawing.Color.Maroon;
            this.comboPrinterModel.Location = new System.Drawing.Point(80, 18);
            this.comboPrinterModel.Name = "comboPrinterModel";
            this.comboPrinterModel.Size = new System.Drawing.Size(390, 22);
            this.comboPrinterModel.TabIndex = 47;
            this.comboPrinterModel.SelectedIndexChanged += new System.EventHandler(this.comboPrinterModel_SelectedIndexChanged);
            // 
            // labelPrinterModel
            // 
            this.labelPrinterModel.Enabled = false;
            this.labelPrinterModel.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelPrinterModel.ForeColor = System.Drawing.Color.Maroon;
            this.labelPrinterModel.Location = new System.Drawing.Point(17, 18);
            this.labelPrinterModel.Name = "labelPrinterModel";
            this.labelPrinterModel.Size = new System.Drawing.Size(64, 19);
            this.labelPrinterModel.TabIndex = 46;
            this.labelPrinterModel.Text = "Model:";
            this.labelPrinterModel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelPrinterModel.UseMnemonic = false;
            // 
            // holderPrinter
            // 
            this.holderPrinter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.holderPrinter.Controls.Add(this.tabPrinter);
            this.holderPrinter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.holderPrinter.Location = new System.Drawing.Point(0, 150);
            this.holderPrinter.Name = "holderPrinter";
            this.holderPrinter.Size = new System.Drawing.Size(604, 305);
            this.holderPrinter.TabIndex = 45;
            // 
            // tabPrinter
            // 
            this.tabPrinter.Controls.Add(this.tabpPrinterGeneral);
            this.tabPrinter.Controls.Add(this.tabpPrinterOperations);
            this.tabPrinter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPrinter.Location = new System.Drawing.Point(0, 0);
            this.tabPrinter.Name = "tabPrinter";
            this.tabPrinter.SelectedIndex = 0;
            this.tabPrinter.Size = new System.Drawing.Size(600, 301);
            this.tabPrinter.TabIndex = 0;
            // 
            // tabpPrinterGeneral
            // 
            this.tabpPrinterGeneral.Controls.Add(this.listPrinterTariffs);
            this.tabpPrinterGeneral.Controls.Add(this.listPrinterFlags);
            this.tabpPrinterGeneral.Controls.Add(this.labelPrinterTariffs);
            this.tabpPrinterGeneral.Controls.Add(this.labelPrinterFlags);
            this.tabpPrinterGeneral.Controls.Add(this.textPrinterVersion);
            this.tabpPrinterGeneral.Controls.Add(this.labelPrinterVersion);
            this.tabpPrinterGeneral.Controls.Add(this.textPrinterOwner);
            this.tabpPrinterGeneral.Controls.Add(this.labelPrinterOwner);
            this.tabpPrinterGeneral.Controls.Add(this.textPrinterDetected);
            this.tabpPrinterGeneral.Controls.Add(this.textPrinterSerial);
            this.tabpPrinterGeneral.Controls.Add(this.labelPrinterDetected);
            this.tabpPrinterGeneral.Controls.Add(this.labelPrinterSerial);
            this.tabpPrinterGeneral.Location = new System.Drawing.Point(4, 23);
            this.tabpPrinterGeneral.Name = "tabpPrinterGeneral";
            this.tabpPrinterGeneral.Size = new System.Drawing.Size(592, 274);
            this.tabpPrinterGeneral.TabIndex = 0;
            this.tabpPrinterGeneral.Text = "General";
            // 
            // listPrinterTariffs
            // 
            this.listPrinterTariffs.ItemHeight = 14;
            this.listPrinterTariffs.Location = new System.Drawing.Point(318, 115);
            this.listPrinterTariffs.Name = "listPrinterTariffs";
            this.listPrinterTariffs.Size = new System.Drawing.Size(144, 144);
            this.listPrinterTariffs.TabIndex = 59;
            // 
            // listPrinterFlags
            // 
            this.listPrinterFlags.ItemHeight = 14;
            this.listPrinterFlags.Location = new System.Drawing.Point(72, 115);
            this.listPrinterFlags.Name = "listPrinterFlags";
            this.listPrinterFlags.Size = new System.Drawing.Size(144, 144);
            this.listPrinterFlags.TabIndex = 58;
            // 
            // labelPrinterTariffs
            // 
            this.labelPrinterTariffs.ForeColor = System.Drawing.Color.Black;
            this.labelPrinterTariffs.Location = new System.Drawing.Point(254, 115);
            this.labelPrinterTariffs.Name = "labelPrinterTariffs";
            this.labelPrinterTariffs.Size = new System.Drawing.Size(64, 20);
            this.labelPrinterTariffs.TabIndex = 57;
            this.labelPrinterTariffs.Text = "Tariffs:";
            this.labelPrinterTariffs.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelPrinterFlags
            // 
            this.labelPrinterFlags.ForeColor = System.Drawing.Color.Black;
            this.labelPrinterFlags.Location = new System.Drawing.Point(10, 115);
            this.labelPrinterFlags.Name = "labelPrinterFlags";
            this.labelPrinterFlags.Size = new System.Drawing.Size(64, 20);
            this.labelPrinterFlags.TabIndex = 56;
            this.labelPrinterFlags.Text = "Flags:";
            this.labelPrinterFlags.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textPrinterVersion
            // 
            this.textPrinterVersion.BackColor = System.Drawing.Color.White;
            this.textPrinterVersion.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.textPrinterVersion.ForeColor = System.Drawing.Color.Black;
            this.textPrinterVersion.Location = new System.Drawing.Point(74, 73);
            this.textPrinterVersion.Name = "textPrinterVersion";
            this.textPrinterVersion.Size = new System.Drawing.Size(390, 20);
            this.textPrinterVersion.TabIndex = 55;
            this.textPrinterVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelPrinterVersion
            // 
            this.labelPrinterVersion.ForeColor = System.Drawing.Color.Black;
            this.labelPrinterVersion.Location = new System.Drawing.Point(10, 73);
            this.labelPrinterVersion.Name = "labelPrinterVersion";
            this.labelPrinterVersion.Size = new System.Drawing.Size(64, 20);
            this.labelPrinterVersion.TabIndex = 54;
            this.labelPrinterVersion.Text = "Version:";
            this.labelPrinterVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textPrinterOwner
            // 
            this.textPrinterOwner.BackColor = System.Drawing.Color.White;
            this.textPrinterOwner.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.textPrinterOwner.ForeColor = System.Drawing.Color.Black;
            this.textPrinterOwner.Location = new System.Drawing.Point(74, 45);
            this.textPrinterOwner.Name = "textPrinterOwner";
            this.textPrinterOwner.Size = new System.Drawing.Size(390, 20);
            this.textPrinterOwner.TabIndex = 53;
            this.textPrinterOwner.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelPrinterOwner
            // 
            this.labelPrinterOwner.ForeColor = System.Drawing.Color.Black;
            this.labelPrinterOwner.Location = new System.Drawing.Point(10, 45);
            this.labelPrinterOwner.Name = "labelPrinterOwner";
            this.labelPrinterOwner.Size = new System.Drawing.Size(64, 20);
            this.labelPrinterOwner.TabIndex = 52;
            this.labelPrinterOwner.Text = "Owner:";
            this.labelPrinterOwner.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textPrinterDetected
            // 
            this.textPrinterDetected.BackColor = System.Drawing.Color.White;
            this.textPrinterDetected.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.textPrinterDetected.ForeColor = System.Drawing.Color.Maroon;
            this.textPrinterDetected.Location = new System.Drawing.Point(318, 18);
            this.textPrinterDetected.Name = "textPrinterDetected";
            this.textPrinterDetected.Size = new System.Drawing.Size(144, 19);
            this.textPrinterDetected.TabIndex = 51;
            this.textPrinterDetected.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // textPrinterSerial
            // 
            this.textPrinterSerial.BackColor = System.Drawing.Color.White;
            this.textPrinterSerial.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.textPrinterSerial.ForeColor = System.Drawing.Color.Black;
            this.textPrinterSerial.Location = new System.Drawing.Point(74, 18);
            this.textPrinterSerial.Name = "textPrinterSerial";
            this.textPrinterSerial.Size = new System.Drawing.Size(144, 19);
            this.textPrinterSerial.TabIndex = 50;
            this.textPrinterSerial.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelPrinterDetected
            // 
            this.labelPrinterDetected.ForeColor = System.Drawing.Color.Black;
            this.labelPrinterDetected.Location = new System.Drawing.Point(254, 18);
            this.labelPrinterDetected.Name = "labelPrinterDetected";
            this.labelPrinterDetected.Size = new System.Drawing.Size(64, 19);
            this.labelPrinterDetected.TabIndex = 48;
            this.labelPrinterDetected.Text = "Detected:";
            this.labelPrinterDetected.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelPrinterSerial
            // 
            this.labelPrinterSerial.ForeColor = System.Drawing.Color.Black;
            this.labelPrinterSerial.Location = new System.Drawing.Point(10, 18);
            this.labelPrinterSerial.Name = "labelPrinterSerial";
            this.labelPrinterSerial.Size = new System.Drawing.Size(64, 19);
            this.labelPrinterSerial.TabIndex = 46;
            this.labelPrinterSerial.Text = "Default:";
            this.labelPrinterSerial.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabpPrinterOperations
            // 
            this.tabpPrinterOperations.Controls.Add(this.buttonPrinterSetup);
            this.tabpPrinterOperations.Controls.Add(this.buttonPrinterReportZ);
            this.tabpPrinterOperations.Controls.Add(this.buttonPrinterReportX);
            this.tabpPrinterOperations.Location = new System.Drawing.Point(4, 22);
            this.tabpPrinterOperations.Name = "tabpPrinterOperations";
            this.tabpPrinterOperations.Size = new System.Drawing.Size(592, 275);
            this.tabpPrinterOperations.TabIndex = 1;
            this.tabpPrinterOperations.Text = "Operations";
            // 
            // buttonPrinterSetup
            // 
            this.buttonPrinterSetup.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.buttonPrinterSetup.BackColor = System.Drawing.Color.Brown;
            this.buttonPrinterSetup.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonPrinterSetup.ForeColor = System.Drawing.Color.White;
            this.buttonPrinterSetup.Location = new System.Drawing.Point(188, 237);
            this.buttonPrinterSetup.Name = "buttonPrinterSetup";
            this.buttonPrinterSetup.Size = new System.Drawing.Size(224, 19);
            this.buttonPrinterSetup.TabIndex = 47;
            this.buttonPrinterSetup.Text = "Setup Printer";
            this.buttonPrinterSetup.UseVisualStyleBackColor = false;
            this.buttonPrinterSetup.Click += new System.EventHandler(this.buttonPrinterSetup_Click);
            // 
            // buttonPrinterReportZ
            // 
            this.buttonPrinterReportZ.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.buttonPrinterReportZ.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonPrinterReportZ.ForeColor = System.Drawing.Color.Maroon;
            this.buttonPrinterReportZ.Location = new System.Drawing.Point(188, 45);
            this.buttonPrinterReportZ.Name = "buttonPrinterReportZ";
            this.buttonPrinterReportZ.Size = new System.Drawing.Size(224, 20);
            this.buttonPrinterReportZ.TabIndex = 46;
            this.buttonPrinterReportZ.Text = "Report Z";
            this.buttonPrinterReportZ.Click += new System.EventHandler(this.buttonPrinterReportZ_Click);
            // 
            // buttonPrinterReportX
            // 
            this.buttonPrinterReportX.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.buttonPrinterReportX.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonPrinterReportX.ForeColor = System.Drawing.Color.Maroon;
            this.buttonPrinterReportX.Location = new System.Drawing.Point(188, 18);
            this.buttonPrinterReportX.Name = "buttonPrinterReportX";
            this.buttonPrinterReportX.Size = new System.Drawing.Size(224, 19);
            this.buttonPrinterReportX.TabIndex = 45;
            this.buttonPrinterReportX.Text = "Report X";
            this.buttonPrinterReportX.Click += new System.EventHandler(this.buttonPrinterReportX_Click);
            // 
            // buttonPrinter
            // 
            this.buttonPrinter.Enabled = false;
            this.buttonPrinter.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonPrinter.ForeColor = System.Drawing.Color.Maroon;
            this.buttonPrinter.Location = new System.Drawing.Point(445, 45);
            this.buttonPrinter.Name = "buttonPrinter";
            this.buttonPrinter.Size = new System.Drawing.Size(24, 20);
            this.buttonPrinter.TabIndex = 44;
            this.buttonPrinter.Text = "...";
            this.buttonPrinter.Click += new System.EventHandler(this.buttonPrinter_Click);
            // 
            // comboPrinterPort
            // 
            this.comboPrinterPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPrinterPort.ForeColor = System.Drawing.Color.Maroon;
            this.comboPrinterPort.Location = new System.Drawing.Point(80, 45);
            this.comboPrinterPort.Name = "comboPrinterPort";
            this.comboPrinterPort.Size = new System.Drawing.Size(100, 22);
            this.comboPrinterPort.TabIndex = 43;
            this.comboPrinterPort.SelectedIndexChanged += new System.EventHandler(this.comboPrinterPort_SelectedIndexChanged);
            // 
            // textPrinterPath
            // 
            this.textPrinterPath.Location = new System.Drawing.Point(80, 45);
            this.textPrinterPath.Name = "textPrinterPath";
            this.textPrinterPath.Size = new System.Drawing.Size(358, 20);
            this.textPrinterPath.TabIndex = 43;
            // 
            // labelPrinterPort
            // 
            this.labelPrinterPort.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelPrinterPort.ForeColor = System.Drawing.Color.Maroon;
            this.labelPrinterPort.Location = new System.Drawing.Point(17, 45);
            this.labelPrinterPort.Name = "labelPrinterPort";
            this.labelPrinterPort.Size = new System.Drawing.Size(64, 20);
            this.labelPrinterPort.TabIndex = 42;
            this.labelPrinterPort.Text = "Port:";
            this.labelPrinterPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelPrinterPort.UseMnemonic = false;
            // 
            // labelPrinterPath
            // 
            this.labelPrinterPath.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelPrinterPath.ForeColor = System.Drawing.Color.Maroon;
            this.labelPrinterPath.Location = new System.Drawing.Point(17, 45);
            this.labelPrinterPath.Name = "labelPrinterPath";
            this.labelPrinterPath.Size = new System.Drawing.Size(64, 20);
            this.labelPrinterPath.TabIndex = 42;
            this.labelPrinterPath.Text = "Path:";
            this.labelPrinterPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelPrinterPath.UseMnemonic = false;
            // 
            // tabpEft
            // 
            this.tabpEft.BackColor = System.Drawing.SystemColors.Control;
            this.tabpEft.Controls.Add(this.checkEftLanCommunication);
            this.tabpEft.Controls.Add(this.labelEftPrintFlag);
            this.tabpEft.Controls.Add(this.comboEftPrintFlag);
            this.tabpEft.Controls.Add(this.buttonEftTID);
            this.tabpEft.Controls.Add(this.textEftTID);
            this.tabpEft.Controls.Add(this.labelEftTID);
            this.tabpEft.Controls.Add(this.comboEftModel);
            this.tabpEft.Controls.Add(this.labelEftModel);
            this.tabpEft.Controls.Add(this.checkEftInstallments);
            this.tabpEft.Controls.Add(this.labelEftPort);
            this.tabpEft.Controls.Add(this.comboEftPort);
            this.tabpEft.Controls.Add(this.labelEftLoginRepeat);
            this.tabpEft.Controls.Add(this.numericEftLoginRepeat);
            this.tabpEft.Controls.Add(this.labelEftTransactionTimeout);
            this.tabpEft.Controls.Add(this.numericEftTransactionTimeout);
            this.tabpEft.Controls.Add(this.checkEft);
            this.tabpEft.Location = new System.Drawing.Point(4, 22);
            this.tabpEft.Name = "tabpEft";
            this.tabpEft.Padding = new System.Windows.Forms.Padding(3);
            this.tabpEft.Size = new System.Drawing.Size(604, 455);
            this.tabpEft.TabIndex = 9;
            this.tabpEft.Text = "EFT";
            // 
            // labelEftPrintFlag
            // 
            this.labelEftPrintFlag.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelEftPrintFlag.ForeColor = System.Drawing.Color.Maroon;
            this.labelEftPrintFlag.Location = new System.Drawing.Point(259, 99);
            this.labelEftPrintFlag.Name = "labelEftPrintFlag";
            this.labelEftPrintFlag.Size = new System.Drawing.Size(62, 19);
            this.labelEftPrintFlag.TabIndex = 61;
            this.labelEftPrintFlag.Text = "Print slip:";
            this.labelEftPrintFlag.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelEftPrintFlag.UseMnemonic = false;
            // 
            // comboEftPrintFlag
            // 
            this.comboEftPrintFlag.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboEftPrintFlag.ForeColor = System.Drawing.Color.Black;
            this.comboEftPrintFlag.Items.AddRange(new object[] {
            "Print via printer (fiscal)",
            "Print via EFT (terminal)"});
            this.comboEftPrintFlag.Location = new System.Drawing.Point(327, 98);
            this.comboEftPrintFlag.Name = "comboEftPrintFlag";
            this.comboEftPrintFlag.Size = new System.Drawing.Size(146, 22);
            this.comboEftPrintFlag.TabIndex = 60;
            // 
            // comboEftModel
            // 
            this.comboEftModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboEftModel.ForeColor = System.Drawing.Color.Maroon;
            this.comboEftModel.Location = new System.Drawing.Point(125, 44);
            this.comboEftModel.Name = "comboEftModel";
            this.comboEftModel.Size = new System.Drawing.Size(348, 22);
            this.comboEftModel.TabIndex = 55;
            this.comboEftModel.SelectedIndexChanged += new System.EventHandler(this.comboEftModel_SelectedIndexChanged);
            // 
            // labelEftModel
            // 
            this.labelEftModel.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelEftModel.ForeColor = System.Drawing.Color.Maroon;
            this.labelEftModel.Location = new System.Drawing.Point(13, 44);
            this.labelEftModel.Name = "labelEftModel";
            this.labelEftModel.Size = new System.Drawing.Size(106, 19);
            this.labelEftModel.TabIndex = 54;
            this.labelEftModel.Text = "Model";
            this.labelEftModel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelEftModel.UseMnemonic = false;
            // 
            // checkEftInstallments
            // 
            this.checkEftInstallments.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkEftInstallments.ForeColor = System.Drawing.Color.Maroon;
            this.checkEftInstallments.Location = new System.Drawing.Point(13, 98);
            this.checkEftInstallments.Name = "checkEftInstallments";
            this.checkEftInstallments.Size = new System.Drawing.Size(125, 19);
            this.checkEftInstallments.TabIndex = 53;
            this.checkEftInstallments.Text = "Installments";
            // 
            // labelEftPort
            // 
            this.labelEftPort.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelEftPort.ForeColor = System.Drawing.Color.Maroon;
            this.labelEftPort.Location = new System.Drawing.Point(13, 71);
            this.labelEftPort.Name = "labelEftPort";
            this.labelEftPort.Size = new System.Drawing.Size(106, 19);
            this.labelEftPort.TabIndex = 45;
            this.labelEftPort.Text = "Port:";
            this.labelEftPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelEftPort.UseMnemonic = false;
            // 
            // comboEftPort
            // 
            this.comboEftPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboEftPort.ForeColor = System.Drawing.Color.Maroon;
            this.comboEftPort.Location = new System.Drawing.Point(125, 71);
            this.comboEftPort.Name = "comboEftPort";
            this.comboEftPort.Size = new System.Drawing.Size(348, 22);
            this.comboEftPort.TabIndex = 44;
            // 
            // labelEftLoginRepeat
            // 
            this.labelEftLoginRepeat.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelEftLoginRepeat.ForeColor = System.Drawing.Color.Maroon;
            this.labelEftLoginRepeat.Location = new System.Drawing.Point(13, 125);
            this.labelEftLoginRepeat.Name = "labelEftLoginRepeat";
            this.labelEftLoginRepeat.Size = new System.Drawing.Size(106, 19);
            this.labelEftLoginRepeat.TabIndex = 45;
            this.labelEftLoginRepeat.Text = "Login repeat:";
            this.labelEftLoginRepeat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelEftLoginRepeat.UseMnemonic = false;
            // 
            // numericEftLoginRepeat
            // 
            this.numericEftLoginRepeat.ForeColor = System.Drawing.Color.Maroon;
            this.numericEftLoginRepeat.Location = new System.Drawing.Point(125, 125);
            this.numericEftLoginRepeat.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericEftLoginRepeat.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericEftLoginRepeat.Name = "numericEftLoginRepeat";
            this.numericEftLoginRepeat.Size = new System.Drawing.Size(348, 20);
            this.numericEftLoginRepeat.TabIndex = 52;
            this.numericEftLoginRepeat.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelEftTransactionTimeout
            // 
            this.labelEftTransactionTimeout.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelEftTransactionTimeout.ForeColor = System.Drawing.Color.Maroon;
            this.labelEftTransactionTimeout.Location = new System.Drawing.Point(13, 153);
            this.labelEftTransactionTimeout.Name = "labelEftTransactionTimeout";
            this.labelEftTransactionTimeout.Size = new System.Drawing.Size(106, 20);
            this.labelEftTransactionTimeout.TabIndex = 45;
            this.labelEftTransactionTimeout.Text = "Transaction timeout:";
            this.labelEftTransactionTimeout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelEftTransactionTimeout.UseMnemonic = false;
            // 
            // numericEftTransactionTimeout
            // 
            this.numericEftTransactionTimeout.ForeColor = System.Drawing.Color.Maroon;
            this.numericEftTransactionTimeout.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericEftTransactionTimeout.Location = new System.Drawing.Point(125, 153);
            this.numericEftTransactionTimeout.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.numericEftTransactionTimeout.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericEftTransactionTimeout.Name = "numericEftTransactionTimeout";
            this.numericEftTransactionTimeout.Size = new System.Drawing.Size(348, 20);
            this.numericEftTransactionTimeout.TabIndex = 52;
            this.numericEftTransactionTimeout.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // checkEft
            // 
            this.checkEft.ForeColor = System.Drawing.Color.Maroon;
            this.checkEft.Location = new System.Drawing.Point(16, 18);
            this.checkEft.Name = "checkEft";
            this.checkEft.Size = new System.Drawing.Size(138, 19);
            this.checkEft.TabIndex = 8;
            this.checkEft.Text = "EFT mode";
            this.checkEft.CheckedChanged += new System.EventHandler(this.checkEft_CheckedChanged);
            // 
            // buttonEftTID
            // 
            this.buttonEftTID.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonEftTID.ForeColor = System.Drawing.Color.Maroon;
            this.buttonEftTID.Location = new System.Drawing.Point(259, 274);
            this.buttonEftTID.Name = "buttonEftTID";
            this.buttonEftTID.Size = new System.Drawing.Size(24, 20);
            this.buttonEftTID.TabIndex = 58;
            this.buttonEftTID.Text = "...";
            this.buttonEftTID.Click += new System.EventHandler(this.buttonEftTID_Click);
            // 
            // textEftTID
            // 
            this.textEftTID.ForeColor = System.Drawing.Color.Maroon;
            this.textEftTID.Location = new System.Drawing.Point(157, 274);
            this.textEftTID.MaxLength = 50;
            this.textEftTID.Name = "textEftTID";
            this.textEftTID.Size = new System.Drawing.Size(95, 20);
            this.textEftTID.TabIndex = 57;
            // 
            // labelEftTID
            // 
            this.labelEftTID.ForeColor = System.Drawing.Color.Maroon;
            this.labelEftTID.Location = new System.Drawing.Point(13, 274);
            this.labelEftTID.Name = "labelEftTID";
            this.labelEftTID.Size = new System.Drawing.Size(138, 19);
            this.labelEftTID.TabIndex = 56;
            this.labelEftTID.Text = "TID    [instant payment]:";
            this.labelEftTID.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabpCards
            // 
            this.tabpCards.Controls.Add(this.holderCards);
            this.tabpCards.Controls.Add(this.checkCards);
            this.tabpCards.Location = new System.Drawing.Point(4, 22);
            this.tabpCards.Name = "tabpCards";
            this.tabpCards.Size = new System.Drawing.Size(604, 455);
            this.tabpCards.TabIndex = 4;
            this.tabpCards.Text = "Cards";
            // 
            // holderCards
            // 
            this.holderCards.Controls.Add(this.checkCardsAlter);
            this.holderCards.Controls.Add(this.textCardsUrl);
            this.holderCards.Controls.Add(this.labelCardsUrl);
            this.holderCards.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.holderCards.Location = new System.Drawing.Point(0, 88);
            this.holderCards.Name = "holderCards";
            this.holderCards.Size = new System.Drawing.Size(604, 367);
            this.holderCards.TabIndex = 8;
            this.holderCards.Visible = false;
            // 
            // checkCardsAlter
            // 
            this.checkCardsAlter.ForeColor = System.Drawing.Color.Maroon;
            this.checkCardsAlter.Location = new System.Drawing.Point(80, 37);
            this.checkCardsAlter.Name = "checkCardsAlter";
            this.checkCardsAlter.Size = new System.Drawing.Size(368, 20);
            this.checkCardsAlter.TabIndex = 58;
            this.checkCardsAlter.Text = "Use Card Alternative Identification";
            // 
            // textCardsUrl
            // 
            this.textCardsUrl.Location = new System.Drawing.Point(80, 7);
            this.textCardsUrl.MaxLength = 100;
            this.textCardsUrl.Name = "textCardsUrl";
            this.textCardsUrl.Size = new System.Drawing.Size(390, 20);
            this.textCardsUrl.TabIndex = 45;
            // 
            // labelCardsUrl
            // 
            this.labelCardsUrl.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelCardsUrl.ForeColor = System.Drawing.Color.Black;
            this.labelCardsUrl.Location = new System.Drawing.Point(17, 7);
            this.labelCardsUrl.Name = "labelCardsUrl";
            this.labelCardsUrl.Size = new System.Drawing.Size(64, 20);
            this.labelCardsUrl.TabIndex = 44;
            this.labelCardsUrl.Text = "URL:";
            this.labelCardsUrl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelCardsUrl.UseMnemonic = false;
            // 
            // checkCards
            // 
            this.checkCards.ForeColor = System.Drawing.Color.Maroon;
            this.checkCards.Location = new System.Drawing.Point(16, 18);
            this.checkCards.Name = "checkCards";
            this.checkCards.Size = new System.Drawing.Size(138, 19);
            this.checkCards.TabIndex = 7;
            this.checkCards.Text = "Web Server Exist";
            this.checkCards.CheckedChanged += new System.EventHandler(this.checkCards_CheckedChanged);
            // 
            // tabpWpos
            // 
            this.tabpWpos.Controls.Add(this.cbWposAllowCoupons);
            this.tabpWpos.Controls.Add(this.numericWposModel1Sector);
            this.tabpWpos.Controls.Add(this.labelWposModel1Sector);
            this.tabpWpos.Controls.Add(this.buttonWposModel1Point);
            this.tabpWpos.Controls.Add(this.textWposModel1Point);
            this.tabpWpos.Controls.Add(this.labelWposModel1Point);
            this.tabpWpos.Controls.Add(this.radioWposModel1);
            this.tabpWpos.Controls.Add(this.radioWpos);
            this.tabpWpos.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tabpWpos.ForeColor = System.Drawing.Color.Black;
            this.tabpWpos.Location = new System.Drawing.Point(4, 22);
            this.tabpWpos.Name = "tabpWpos";
            this.tabpWpos.Size = new System.Drawing.Size(604, 455);
            this.tabpWpos.TabIndex = 5;
            this.tabpWpos.Text = "Wpos";
            // 
            // numericWposModel1Sector
            // 
            this.numericWposModel1Sector.Enabled = false;
            this.numericWposModel1Sector.ForeColor = System.Drawing.Color.Black;
            this.numericWposModel1Sector.Location = new System.Drawing.Point(80, 107);
            this.numericWposModel1Sector.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericWposModel1Sector.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericWposModel1Sector.Name = "numericWposModel1Sector";
            this.numericWposModel1Sector.Size = new System.Drawing.Size(390, 20);
            this.numericWposModel1Sector.TabIndex = 54;
            this.numericWposModel1Sector.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelWposModel1Sector
            // 
            this.labelWposModel1Sector.Enabled = false;
            this.labelWposModel1Sector.ForeColor = System.Drawing.Color.Black;
            this.labelWposModel1Sector.Location = new System.Drawing.Point(16, 107);
            this.labelWposModel1Sector.Name = "labelWposModel1Sector";
            this.labelWposModel1Sector.Size = new System.Drawing.Size(64, 19);
            this.labelWposModel1Sector.TabIndex = 53;
            this.labelWposModel1Sector.Text = "Sector:";
            this.labelWposModel1Sector.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonWposModel1Point
            // 
            this.buttonWposModel1Point.Enabled = false;
            this.buttonWposModel1Point.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonWposModel1Point.ForeColor = System.Drawing.Color.Maroon;
            this.buttonWposModel1Point.Location = new System.Drawing.Point(445, 79);
            this.buttonWposModel1Point.Name = "buttonWposModel1Point";
            this.buttonWposModel1Point.Size = new System.Drawing.Size(24, 19);
            this.buttonWposModel1Point.TabIndex = 50;
            this.buttonWposModel1Point.Text = "...";
            this.buttonWposModel1Point.Click += new System.EventHandler(this.buttonWposModel1Point_Click);
            // 
            // textWposModel1Point
            // 
            this.textWposModel1Point.Enabled = false;
            this.textWposModel1Point.ForeColor = System.Drawing.Color.Black;
            this.textWposModel1Point.Location = new System.Drawing.Point(80, 79);
            this.textWposModel1Point.MaxLength = 50;
            this.textWposModel1Point.Name = "textWposModel1Point";
            this.textWposModel1Point.Size = new System.Drawing.Size(356, 20);
            this.textWposModel1Point.TabIndex = 49;
            this.textWposModel1Point.TextChanged += new System.EventHandler(this.textWposModel1Point_TextChanged);
            // 
            // labelWposModel1Point
            // 
            this.labelWposModel1Point.Enabled = false;
            this.labelWposModel1Point.ForeColor = System.Drawing.Color.Black;
            this.labelWposModel1Point.Location = new System.Drawing.Point(17, 79);
            this.labelWposModel1Point.Name = "labelWposModel1Point";
            this.labelWposModel1Point.Size = new System.Drawing.Size(64, 19);
            this.labelWposModel1Point.TabIndex = 48;
            this.labelWposModel1Point.Text = "Point:";
            this.labelWposModel1Point.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // radioWposModel1
            // 
            this.radioWposModel1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.radioWposModel1.ForeColor = System.Drawing.Color.Maroon;
            this.radioWposModel1.Location = new System.Drawing.Point(16, 49);
            this.radioWposModel1.Name = "radioWposModel1";
            this.radioWposModel1.Size = new System.Drawing.Size(432, 22);
            this.radioWposModel1.TabIndex = 1;
            this.radioWposModel1.Text = "Warehouse Pos";
            this.radioWposModel1.CheckedChanged += new System.EventHandler(this.radioWposModel1_CheckedChanged);
            // 
            // radioWpos
            // 
            this.radioWpos.Checked = true;
            this.radioWpos.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.radioWpos.ForeColor = System.Drawing.Color.Maroon;
            this.radioWpos.Location = new System.Drawing.Point(16, 18);
            this.radioWpos.Name = "radioWpos";
            this.radioWpos.Size = new System.Drawing.Size(432, 22);
            this.radioWpos.TabIndex = 0;
            this.radioWpos.TabStop = true;
            this.radioWpos.Text = "Disabled";
            this.radioWpos.CheckedChanged += new System.EventHandler(this.radioWpos_CheckedChanged);
            // 
            // tabpSpos
            // 
            this.tabpSpos.Controls.Add(this.checkSpos);
            this.tabpSpos.Controls.Add(this.numericSposSector);
            this.tabpSpos.Controls.Add(this.labelSposSector);
            this.tabpSpos.Location = new System.Drawing.Point(4, 22);
            this.tabpSpos.Name = "tabpSpos";
            this.tabpSpos.Size = new System.Drawing.Size(604, 455);
            this.tabpSpos.TabIndex = 7;
            this.tabpSpos.Text = "Spos";
            // 
            // checkSpos
            // 
            this.checkSpos.ForeColor = System.Drawing.Color.Maroon;
            this.checkSpos.Location = new System.Drawing.Point(16, 22);
            this.checkSpos.Name = "checkSpos";
            this.checkSpos.Size = new System.Drawing.Size(192, 23);
            this.checkSpos.TabIndex = 61;
            this.checkSpos.Text = "Servis Faktura Import Pos";
            this.checkSpos.CheckedChanged += new System.EventHandler(this.checkSpos_CheckedChanged);
            // 
            // numericSposSector
            // 
            this.numericSposSector.Enabled = false;
            this.numericSposSector.ForeColor = System.Drawing.Color.Black;
            this.numericSposSector.Location = new System.Drawing.Point(80, 53);
            this.numericSposSector.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericSposSector.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericSposSector.Name = "numericSposSector";
            this.numericSposSector.Size = new System.Drawing.Size(390, 20);
            this.numericSposSector.TabIndex = 60;
            this.numericSposSector.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelSposSector
            // 
            this.labelSposSector.Enabled = false;
            this.labelSposSector.ForeColor = System.Drawing.Color.Black;
            this.labelSposSector.Location = new System.Drawing.Point(16, 53);
            this.labelSposSector.Name = "labelSposSector";
            this.labelSposSector.Size = new System.Drawing.Size(64, 19);
            this.labelSposSector.TabIndex = 59;
            this.labelSposSector.Text = "Sector:";
            this.labelSposSector.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabpScales
            // 
            this.tabpScales.Controls.Add(this.holderScales);
            this.tabpScales.Controls.Add(this.checkScales);
            this.tabpScales.Location = new System.Drawing.Point(4, 22);
            this.tabpScales.Name = "tabpScales";
            this.tabpScales.Size = new System.Drawing.Size(604, 455);
            this.tabpScales.TabIndex = 6;
            this.tabpScales.Text = "Scales";
            // 
            // holderScales
            // 
            this.holderScales.Controls.Add(this.comboScalesModel);
            this.holderScales.Controls.Add(this.labelScalesModel);
            this.holderScales.Controls.Add(this.comboScalesBaudRate);
            this.holderScales.Controls.Add(this.labelScalesBaud);
            this.holderScales.Controls.Add(this.comboScalesPort);
            this.holderScales.Controls.Add(this.labelScalesPort);
            this.holderScales.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.holderScales.Location = new System.Drawing.Point(0, 88);
            this.holderScales.Name = "holderScales";
            this.holderScales.Size = new System.Drawing.Size(604, 367);
            this.holderScales.TabIndex = 7;
            this.holderScales.Visible = false;
            // 
            // comboScalesModel
            // 
            this.comboScalesModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboScalesModel.ForeColor = System.Drawing.Color.Black;
            this.comboScalesModel.Items.AddRange(new object[] {
            "Digi DS-980"});
            this.comboScalesModel.Location = new System.Drawing.Point(80, 7);
            this.comboScalesModel.Name = "comboScalesModel";
            this.comboScalesModel.Size = new System.Drawing.Size(390, 22);
            this.comboScalesModel.TabIndex = 49;
            // 
            // labelScalesModel
            // 
            this.labelScalesModel.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelScalesModel.ForeColor = System.Drawing.Color.Black;
            this.labelScalesModel.Location = new System.Drawing.Point(17, 7);
            this.labelScalesModel.Name = "labelScalesModel";
            this.labelScalesModel.Size = new System.Drawing.Size(64, 20);
            this.labelScalesModel.TabIndex = 48;
            this.labelScalesModel.Text = "Model:";
            this.labelScalesModel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelScalesModel.UseMnemonic = false;
            // 
            // comboScalesBaudRate
            // 
            this.comboScalesBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboScalesBaudRate.ForeColor = System.Drawing.Color.Black;
            this.comboScalesBaudRate.Location = new System.Drawing.Point(80, 63);
            this.comboScalesBaudRate.Name = "comboScalesBaudRate";
            this.comboScalesBaudRate.Size = new System.Drawing.Size(390, 22);
            this.comboScalesBaudRate.TabIndex = 47;
            // 
            // labelScalesBaud
            // 
            this.labelScalesBaud.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelScalesBaud.ForeColor = System.Drawing.Color.Black;
            this.labelScalesBaud.Location = new System.Drawing.Point(17, 63);
            this.labelScalesBaud.Name = "labelScalesBaud";
            this.labelScalesBaud.Size = new System.Drawing.Size(64, 20);
            this.labelScalesBaud.TabIndex = 46;
            this.labelScalesBaud.Text = "Baud rate:";
            this.labelScalesBaud.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelScalesBaud.UseMnemonic = false;
            // 
            // comboScalesPort
            // 
            this.comboScalesPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboScalesPort.ForeColor = System.Drawing.Color.Black;
            this.comboScalesPort.Location = new System.Drawing.Point(80, 35);
            this.comboScalesPort.Name = "comboScalesPort";
            this.comboScalesPort.Size = new System.Drawing.Size(390, 22);
            this.comboScalesPort.TabIndex = 45;
            // 
            // labelScalesPort
            // 
            this.labelScalesPort.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelScalesPort.ForeColor = System.Drawing.Color.Black;
            this.labelScalesPort.Location = new System.Drawing.Point(17, 35);
            this.labelScalesPort.Name = "labelScalesPort";
            this.labelScalesPort.Size = new System.Drawing.Size(64, 20);
            this.labelScalesPort.TabIndex = 44;
            this.labelScalesPort.Text = "Port:";
            this.labelScalesPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelScalesPort.UseMnemonic = false;
            // 
            // checkScales
            // 
            this.checkScales.ForeColor = System.Drawing.Color.Maroon;
            this.checkScales.Location = new System.Drawing.Point(16, 18);
            this.checkScales.Name = "checkScales";
            this.checkScales.Size = new System.Drawing.Size(138, 19);
            this.checkScales.TabIndex = 6;
            this.checkScales.Text = "Weight Scale Exist";
            this.checkScales.CheckedChanged += new System.EventHandler(this.checkScales_CheckedChanged);
            // 
            // tabpCheckoutScales
            // 
            this.tabpCheckoutScales.Controls.Add(this.holderCheckoutScales);
            this.tabpCheckoutScales.Controls.Add(this.checkCheckoutScales);
            this.tabpCheckoutScales.Location = new System.Drawing.Point(4, 23);
            this.tabpCheckoutScales.Name = "tabpCheckoutScales";
            this.tabpCheckoutScales.Size = new System.Drawing.Size(604, 454);
            this.tabpCheckoutScales.TabIndex = 8;
            this.tabpCheckoutScales.Text = "Checkout Scales";
            // 
            // holderCheckoutScales
            // 
            this.holderCheckoutScales.Controls.Add(this.checkCheckoutScaleWeighingScale);
            this.holderCheckoutScales.Controls.Add(this.comboCheckoutScalesModel);
            this.holderCheckoutScales.Controls.Add(this.labelCheckoutScalesModel);
            this.holderCheckoutScales.Controls.Add(this.comboCheckoutScalesPort);
            this.holderCheckoutScales.Controls.Add(this.labelCheckoutScalesPort);
            this.holderCheckoutScales.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.holderCheckoutScales.Location = new System.Drawing.Point(0, 87);
            this.holderCheckoutScales.Name = "holderCheckoutScales";
            this.holderCheckoutScales.Size = new System.Drawing.Size(604, 367);
            this.holderCheckoutScales.TabIndex = 8;
            this.holderCheckoutScales.Visible = false;
            // 
            // checkCheckoutScaleWeighingScale
            // 
            this.checkCheckoutScaleWeighingScale.ForeColor = System.Drawing.Color.Maroon;
            this.checkCheckoutScaleWeighingScale.Location = new System.Drawing.Point(80, 100);
            this.checkCheckoutScaleWeighingScale.Name = "checkCheckoutScaleWeighingScale";
            this.checkCheckoutScaleWeighingScale.Size = new System.Drawing.Size(390, 20);
            this.checkCheckoutScaleWeighingScale.TabIndex = 53;
            this.checkCheckoutScaleWeighingScale.Text = "* use as weighing scale (to measure weight)";
            // 
            // comboCheckoutScalesModel
            // 
            this.comboCheckoutScalesModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboCheckoutScalesModel.ForeColor = System.Drawing.Color.Black;
            this.comboCheckoutScalesModel.Items.AddRange(new object[] {
            "Bizerba CS 300"});
            this.comboCheckoutScalesModel.Location = new System.Drawing.Point(80, 7);
            this.comboCheckoutScalesModel.Name = "comboCheckoutScalesModel";
            this.comboCheckoutScalesModel.Size = new System.Drawing.Size(390, 22);
            this.comboCheckoutScalesModel.TabIndex = 49;
            // 
            // labelCheckoutScalesModel
            // 
            this.labelCheckoutScalesModel.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelCheckoutScalesModel.ForeColor = System.Drawing.Color.Black;
            this.labelCheckoutScalesModel.Location = new System.Drawing.Point(17, 7);
            this.labelCheckoutScalesModel.Name = "labelCheckoutScalesModel";
            this.labelCheckoutScalesModel.Size = new System.Drawing.Size(64, 20);
            this.labelCheckoutScalesModel.TabIndex = 48;
            this.labelCheckoutScalesModel.Text = "Model:";
            this.labelCheckoutScalesModel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelCheckoutScalesModel.UseMnemonic = false;
            // 
            // comboCheckoutScalesPort
            // 
            this.comboCheckoutScalesPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboCheckoutScalesPort.ForeColor = System.Drawing.Color.Black;
            this.comboCheckoutScalesPort.Items.AddRange(new object[] {
            "COM1",
            "COM2",
            "COM3",
            "COM4"});
            this.comboCheckoutScalesPort.Location = new System.Drawing.Point(80, 35);
            this.comboCheckoutScalesPort.Name = "comboCheckoutScalesPort";
            this.comboCheckoutScalesPort.Size = new System.Drawing.Size(390, 22);
            this.comboCheckoutScalesPort.TabIndex = 45;
            // 
            // labelCheckoutScalesPort
            // 
            this.labelCheckoutScalesPort.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelCheckoutScalesPort.ForeColor = System.Drawing.Color.Black;
            this.labelCheckoutScalesPort.Location = new System.Drawing.Point(17, 35);
            this.labelCheckoutScalesPort.Name = "labelCheckoutScalesPort";
            this.labelCheckoutScalesPort.Size = new System.Drawing.Size(64, 20);
            this.labelCheckoutScalesPort.TabIndex = 44;
            this.labelCheckoutScalesPort.Text = "Port:";
            this.labelCheckoutScalesPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelCheckoutScalesPort.UseMnemonic = false;
            // 
            // checkCheckoutScales
            // 
            this.checkCheckoutScales.ForeColor = System.Drawing.Color.Maroon;
            this.checkCheckoutScales.Location = new System.Drawing.Point(16, 15);
            this.checkCheckoutScales.Name = "checkCheckoutScales";
            this.checkCheckoutScales.Size = new System.Drawing.Size(138, 19);
            this.checkCheckoutScales.TabIndex = 7;
            this.checkCheckoutScales.Text = "Checkout Scale Exists";
            this.checkCheckoutScales.CheckedChanged += new System.EventHandler(this.checkCheckoutScales_CheckedChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage1.Controls.Add(this.buttonWinService);
            this.tabPage1.Controls.Add(this.checkWinservice);
            this.tabPage1.Controls.Add(this.textServicePort);
            this.tabPage1.Controls.Add(this.labelServicePort);
            this.tabPage1.Controls.Add(this.textServiceHost);
            this.tabPage1.Controls.Add(this.labelServiceHost);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(604, 455);
            this.tabPage1.TabIndex = 10;
            this.tabPage1.Text = "WinService";
            // 
            // buttonWinService
            // 
            this.buttonWinService.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonWinService.ForeColor = System.Drawing.Color.Maroon;
            this.buttonWinService.Location = new System.Drawing.Point(454, 97);
            this.buttonWinService.Name = "buttonWinService";
            this.buttonWinService.Size = new System.Drawing.Size(26, 19);
            this.buttonWinService.TabIndex = 45;
            this.buttonWinService.Text = "...";
            this.buttonWinService.Click += new System.EventHandler(this.buttonWinService_Click);
            // 
            // checkWinservice
            // 
            this.checkWinservice.ForeColor = System.Drawing.Color.Maroon;
            this.checkWinservice.Location = new System.Drawing.Point(16, 15);
            this.checkWinservice.Name = "checkWinservice";
            this.checkWinservice.Size = new System.Drawing.Size(138, 19);
            this.checkWinservice.TabIndex = 6;
            this.checkWinservice.Text = "Service Exist";
            this.checkWinservice.CheckedChanged += new System.EventHandler(this.checkWinservice_CheckedChanged);
            // 
            // textServicePort
            // 
            this.textServicePort.Location = new System.Drawing.Point(119, 97);
            this.textServicePort.Name = "textServicePort";
            this.textServicePort.Size = new System.Drawing.Size(112, 20);
            this.textServicePort.TabIndex = 3;
            // 
            // labelServicePort
            // 
            this.labelServicePort.Location = new System.Drawing.Point(34, 97);
            this.labelServicePort.Name = "labelServicePort";
            this.labelServicePort.Size = new System.Drawing.Size(79, 22);
            this.labelServicePort.TabIndex = 2;
            this.labelServicePort.Text = "Service port:";
            this.labelServicePort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textServiceHost
            // 
            this.textServiceHost.Location = new System.Drawing.Point(119, 69);
            this.textServiceHost.Name = "textServiceHost";
            this.textServiceHost.Size = new System.Drawing.Size(361, 20);
            this.textServiceHost.TabIndex = 1;
            // 
            // labelServiceHost
            // 
            this.labelServiceHost.Location = new System.Drawing.Point(34, 70);
            this.labelServiceHost.Name = "labelServiceHost";
            this.labelServiceHost.Size = new System.Drawing.Size(79, 21);
            this.labelServiceHost.TabIndex = 0;
            this.labelServiceHost.Text = "Service host:";
            this.labelServiceHost.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabpSCO
            // 
            this.tabpSCO.Controls.Add(this.comboReaderScoModel);
            this.tabpSCO.Controls.Add(this.lbScoModel);
            this.tabpSCO.Controls.Add(this.lbScoPasswordInfo);
            this.tabpSCO.Controls.Add(this.tbScoPassword);
            this.tabpSCO.Controls.Add(this.lbScoPassword);
            this.tabpSCO.Controls.Add(this.tbPortScoCancelPosEvents);
            this.tabpSCO.Controls.Add(this.lbPortScoCancelPosEvents);
            this.tabpSCO.Controls.Add(this.tbPortScoPosEvents);
            this.tabpSCO.Controls.Add(this.lbPortScoPosEvents);
            this.tabpSCO.Controls.Add(this.tbPortScoCancel);
            this.tabpSCO.Controls.Add(this.lbPortScoCancel);
            this.tabpSCO.Controls.Add(this.tbPortScoMain);
            this.tabpSCO.Controls.Add(this.lbPortScoMain);
            this.tabpSCO.Controls.Add(this.checkSCO);
            this.tabpSCO.Location = new System.Drawing.Point(4, 22);
            this.tabpSCO.Name = "tabpSCO";
            this.tabpSCO.Padding = new System.Windows.Forms.Padding(3);
            this.tabpSCO.Size = new System.Drawing.Size(604, 455);
            this.tabpSCO.TabIndex = 11;
            this.tabpSCO.Text = "SCO";
            this.tabpSCO.UseVisualStyleBackColor = true;
            // 
            // comboReaderScoModel
            // 
            this.comboReaderScoModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboReaderScoModel.ForeColor = System.Drawing.Color.Black;
            this.comboReaderScoModel.Location = new System.Drawing.Point(239, 36);
            this.comboReaderScoModel.Name = "comboReaderScoModel";
            this.comboReaderScoModel.Size = new System.Drawing.Size(98, 22);
            this.comboReaderScoModel.TabIndex = 8;
            this.comboReaderScoModel.SelectedIndexChanged += new System.EventHandler(this.comboReaderScoModel_SelectedIndexChanged);
            // 
            // lbScoModel
            // 
            this.lbScoModel.Font = new System.Drawing.Font("Arial", 8.25F);
            this.lbScoModel.ForeColor = System.Drawing.Color.Black;
            this.lbScoModel.Location = new System.Drawing.Point(88, 38);
            this.lbScoModel.Name = "lbScoModel";
            this.lbScoModel.Size = new System.Drawing.Size(50, 20);
            this.lbScoModel.TabIndex = 69;
            this.lbScoModel.Text = "model:";
            this.lbScoModel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbScoModel.UseMnemonic = false;
            // 
            // lbScoPasswordInfo
            // 
            this.lbScoPasswordInfo.ForeColor = System.Drawing.Color.Maroon;
            this.lbScoPasswordInfo.Location = new System.Drawing.Point(90, 248);
            this.lbScoPasswordInfo.Name = "lbScoPasswordInfo";
            this.lbScoPasswordInfo.Size = new System.Drawing.Size(502, 20);
            this.lbScoPasswordInfo.TabIndex = 0;
            this.lbScoPasswordInfo.Text = "(if exists, it will be used for login instead of data sent via JSON/XML object)";
            this.lbScoPasswordInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbScoPassword
            // 
            this.tbScoPassword.Location = new System.Drawing.Point(239, 226);
            this.tbScoPassword.Name = "tbScoPassword";
            this.tbScoPassword.Size = new System.Drawing.Size(98, 20);
            this.tbScoPassword.TabIndex = 13;
            // 
            // lbScoPassword
            // 
            this.lbScoPassword.Location = new System.Drawing.Point(88, 226);
            this.lbScoPassword.Name = "lbScoPassword";
            this.lbScoPassword.Size = new System.Drawing.Size(94, 22);
            this.lbScoPassword.TabIndex = 16;
            this.lbScoPassword.Text = "SCO password:";
            this.lbScoPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbPortScoCancelPosEvents
            // 
            this.tbPortScoCancelPosEvents.Location = new System.Drawing.Point(239, 153);
            this.tbPortScoCancelPosEvents.Name = "tbPortScoCancelPosEvents";
            this.tbPortScoCancelPosEvents.Size = new System.Drawing.Size(98, 20);
            this.tbPortScoCancelPosEvents.TabIndex = 12;
            // 
            // lbPortScoCancelPosEvents
            // 
            this.lbPortScoCancelPosEvents.Location = new System.Drawing.Point(88, 153);
            this.lbPortScoCancelPosEvents.Name = "lbPortScoCancelPosEvents";
            this.lbPortScoCancelPosEvents.Size = new System.Drawing.Size(145, 22);
            this.lbPortScoCancelPosEvents.TabIndex = 14;
            this.lbPortScoCancelPosEvents.Text = "port 4 (cancelPosEvents):";
            this.lbPortScoCancelPosEvents.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbPortScoPosEvents
            // 
            this.tbPortScoPosEvents.Location = new System.Drawing.Point(239, 125);
            this.tbPortScoPosEvents.Name = "tbPortScoPosEvents";
            this.tbPortScoPosEvents.Size = new System.Drawing.Size(98, 20);
            this.tbPortScoPosEvents.TabIndex = 11;
            // 
            // lbPortScoPosEvents
            // 
            this.lbPortScoPosEvents.Location = new System.Drawing.Point(88, 126);
            this.lbPortScoPosEvents.Name = "lbPortScoPosEvents";
            this.lbPortScoPosEvents.Size = new System.Drawing.Size(146, 22);
            this.lbPortScoPosEvents.TabIndex = 12;
            this.lbPortScoPosEvents.Text = "port 3 (posEvents):";
            this.lbPortScoPosEvents.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbPortScoCancel
            // 
            this.tbPortScoCancel.Location = new System.Drawing.Point(239, 97);
            this.tbPortScoCancel.Name = "tbPortScoCancel";
            this.tbPortScoCancel.Size = new System.Drawing.Size(98, 20);
            this.tbPortScoCancel.TabIndex = 10;
            // 
            // lbPortScoCancel
            // 
            this.lbPortScoCancel.Location = new System.Drawing.Point(88, 97);
            this.lbPortScoCancel.Name = "lbPortScoCancel";
            this.lbPortScoCancel.Size = new System.Drawing.Size(146, 22);
            this.lbPortScoCancel.TabIndex = 10;
            this.lbPortScoCancel.Text = "port 2 (cancel):";
            this.lbPortScoCancel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbPortScoMain
            // 
            this.tbPortScoMain.Location = new System.Drawing.Point(239, 69);
            this.tbPortScoMain.Name = "tbPortScoMain";
            this.tbPortScoMain.Size = new System.Drawing.Size(98, 20);
            this.tbPortScoMain.TabIndex = 9;
            // 
            // lbPortScoMain
            // 
            this.lbPortScoMain.Location = new System.Drawing.Point(88, 70);
            this.lbPortScoMain.Name = "lbPortScoMain";
            this.lbPortScoMain.Size = new System.Drawing.Size(146, 22);
            this.lbPortScoMain.TabIndex = 8;
            this.lbPortScoMain.Text = "port 1 (main):";
            this.lbPortScoMain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkSCO
            // 
            this.checkSCO.ForeColor = System.Drawing.Color.Maroon;
            this.checkSCO.Location = new System.Drawing.Point(16, 15);
            this.checkSCO.Name = "checkSCO";
            this.checkSCO.Size = new System.Drawing.Size(138, 19);
            this.checkSCO.TabIndex = 7;
            this.checkSCO.Text = "SCO Exist";
            this.checkSCO.CheckedChanged += new System.EventHandler(this.checkSCO_CheckedChanged);
            // 
            // cbWposAllowCoupons
            // 
            this.cbWposAllowCoupons.Enabled = false;
            this.cbWposAllowCoupons.ForeColor = System.Drawing.Color.Maroon;
            this.cbWposAllowCoupons.Location = new System.Drawing.Point(80, 148);
            this.cbWposAllowCoupons.Name = "cbWposAllowCoupons";
            this.cbWposAllowCoupons.Size = new System.Drawing.Size(289, 19);
            this.cbWposAllowCoupons.TabIndex = 55;
            this.cbWposAllowCoupons.Text = "Allow coupons (when not wPos mode)";
            // 
            // lbThermalPrinterID
            // 
            this.lbThermalPrinterID.BackColor = System.Drawing.Color.LemonChiffon;
            this.lbThermalPrinterID.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbThermalPrinterID.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lbThermalPrinterID.ForeColor = System.Drawing.Color.Maroon;
            this.lbThermalPrinterID.Location = new System.Drawing.Point(491, 44);
            this.lbThermalPrinterID.Name = "lbThermalPrinterID";
            this.lbThermalPrinterID.Size = new System.Drawing.Size(102, 20);
            this.lbThermalPrinterID.TabIndex = 60;
            this.lbThermalPrinterID.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbThermalPrinterID.UseMnemonic = false;
            this.lbThermalPrinterID.Visible = false;
            // 
            // holderReaderQR
            // 
            this.holderReaderQR.Controls.Add(this.comboReaderQRBaudRate);
            this.holderReaderQR.Controls.Add(this.labelReaderQRBaud);
            this.holderReaderQR.Controls.Add(this.comboReaderQRPort);
            this.holderReaderQR.Controls.Add(this.labelReaderQRPort);
            this.holderReaderQR.Location = new System.Drawing.Point(0, 304);
            this.holderReaderQR.Name = "holderReaderQR";
            this.holderReaderQR.Size = new System.Drawing.Size(537, 68);
            this.holderReaderQR.TabIndex = 10;
            this.holderReaderQR.Visible = false;
            // 
            // comboReaderQRBaudRate
            // 
            this.comboReaderQRBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboReaderQRBaudRate.ForeColor = System.Drawing.Color.Black;
            this.comboReaderQRBaudRate.Location = new System.Drawing.Point(80, 35);
            this.comboReaderQRBaudRate.Name = "comboReaderQRBaudRate";
            this.comboReaderQRBaudRate.Size = new System.Drawing.Size(390, 22);
            this.comboReaderQRBaudRate.TabIndex = 47;
            // 
            // labelReaderQRBaud
            // 
            this.labelReaderQRBaud.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelReaderQRBaud.ForeColor = System.Drawing.Color.Black;
            this.labelReaderQRBaud.Location = new System.Drawing.Point(17, 35);
            this.labelReaderQRBaud.Name = "labelReaderQRBaud";
            this.labelReaderQRBaud.Size = new System.Drawing.Size(64, 20);
            this.labelReaderQRBaud.TabIndex = 46;
            this.labelReaderQRBaud.Text = "Baud rate:";
            this.labelReaderQRBaud.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelReaderQRBaud.UseMnemonic = false;
            // 
            // comboReaderQRPort
            // 
            this.comboReaderQRPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboReaderQRPort.ForeColor = System.Drawing.Color.Black;
            this.comboReaderQRPort.Location = new System.Drawing.Point(80, 7);
            this.comboReaderQRPort.Name = "comboReaderQRPort";
            this.comboReaderQRPort.Size = new System.Drawing.Size(390, 22);
            this.comboReaderQRPort.TabIndex = 45;
            // 
            // labelReaderQRPort
            // 
            this.labelReaderQRPort.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelReaderQRPort.ForeColor = System.Drawing.Color.Black;
            this.labelReaderQRPort.Location = new System.Drawing.Point(17, 7);
            this.labelReaderQRPort.Name = "labelReaderQRPort";
            this.labelReaderQRPort.Size = new System.Drawing.Size(64, 20);
            this.labelReaderQRPort.TabIndex = 44;
            this.labelReaderQRPort.Text = "Port:";
            this.labelReaderQRPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelReaderQRPort.UseMnemonic = false;
            // 
            // checkReaderQR
            // 
            this.checkReaderQR.ForeColor = System.Drawing.Color.Maroon;
            this.checkReaderQR.Location = new System.Drawing.Point(16, 267);
            this.checkReaderQR.Name = "checkReaderQR";
            this.checkReaderQR.Size = new System.Drawing.Size(195, 19);
            this.checkReaderQR.TabIndex = 9;
            this.checkReaderQR.Text = "QR Reader Exists (Serial COM)";
            this.checkReaderQR.CheckedChanged += new System.EventHandler(this.checkReaderQR_CheckedChanged);
            // 
            // textFiscalizationServicePath
            // 
            this.textFiscalizationServicePath.Location = new System.Drawing.Point(199, 103);
            this.textFiscalizationServicePath.Name = "textFiscalizationServicePath";
            this.textFiscalizationServicePath.Size = new System.Drawing.Size(396, 20);
            this.textFiscalizationServicePath.TabIndex = 53;
            // 
            // labelFiscalizationServicePath
            // 
            this.labelFiscalizationServicePath.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelFiscalizationServicePath.ForeColor = System.Drawing.Color.Maroon;
            this.labelFiscalizationServicePath.Location = new System.Drawing.Point(17, 103);
            this.labelFiscalizationServicePath.Name = "labelFiscalizationServicePath";
            this.labelFiscalizationServicePath.Size = new System.Drawing.Size(179, 20);
            this.labelFiscalizationServicePath.TabIndex = 54;
            this.labelFiscalizationServicePath.Text = "On line fiscalization service path:";
            this.labelFiscalizationServicePath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelFiscalizationServicePath.UseMnemonic = false;
            this.labelFiscalizationServicePath.Visible = false;
            // 
            // checkEftLanCommunication
            // 
            this.checkEftLanCommunication.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkEftLanCommunication.ForeColor = System.Drawing.Color.Maroon;
            this.checkEftLanCommunication.Location = new System.Drawing.Point(13, 183);
            this.checkEftLanCommunication.Name = "checkEftLanCommunication";
            this.checkEftLanCommunication.Size = new System.Drawing.Size(125, 19);
            this.checkEftLanCommunication.TabIndex = 62;
            this.checkEftLanCommunication.TabStop = false;
            this.checkEftLanCommunication.Text = "LAN communication";
            // 
            // Master
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(612, 481);
            this.Controls.Add(this.tabMaster);
            this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.ForeColor = System.Drawing.Color.Black;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Master";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Albeno.Pos.Configurator - ";
            this.TopMost = true;
            this.tabMaster.ResumeLayout(false);
            this.tabpPos.ResumeLayout(false);
            this.tabpPos.PerformLayout();
            this.numericPtr.EndInit();
            this.tabpReader.ResumeLayout(false);
            this.holderReaderSecondary.ResumeLayout(false);
            this.holderReaderPrimary.ResumeLayout(false);
            this.tabpServer.ResumeLayout(false);
            this.holderServer.ResumeLayout(false);
            this.tabServer.ResumeLayout(false);
            this.tabpServerGeneral.ResumeLayout(false);
            this.tabpServerGeneral.PerformLayout();
            this.numericSifra_OJ.EndInit();
            this.numericInterval_Slanja_Racuna.EndInit();
            this.numericTimeOutKonekcije.EndInit();
            this.numericInterval_AgentBackup.EndInit();
            this.numericInterval_Provera_Konekcije.EndInit();
            this.numericJezik_Id.EndInit();
            this.trackKposOff.EndInit();
            this.numericKposSector.EndInit();
            this.numericServerCompanyCode.EndInit();
            this.tabpServerAgent.ResumeLayout(false);
            this.panelServerAgent.ResumeLayout(false);
            this.numericAgent9.EndInit();
            this.numericAgent8.EndInit();
            this.numericAgent7.EndInit();
            this.numericAgent6.EndInit();
            this.numericAgent5.EndInit();
            this.numericAgent4.EndInit();
            this.numericAgent3.EndInit();
            this.numericAgent2.EndInit();
            this.numericAgent1.EndInit();
            this.tabpPrinter.ResumeLayout(false);
            this.tabpPrinter.PerformLayout();
            this.holderPrinter.ResumeLayout(false);
            this.tabPrinter.ResumeLayout(false);
            this.tabpPrinterGeneral.ResumeLayout(false);
            this.tabpPrinterOperations.ResumeLayout(false);
            this.tabpEft.ResumeLayout(false);
            this.numericEftLoginRepeat.EndInit();
            this.numericEftTransactionTimeout.EndInit();
            this.tabpCards.ResumeLayout(false);
            this.holderCards.ResumeLayout(false);
            this.holderCards.PerformLayout();
            this.tabpWpos.ResumeLayout(false);
            this.tabpWpos.PerformLayout();
            this.numericWposModel1Sector.EndInit();
            this.tabpSpos.ResumeLayout(false);
            this.numericSposSector.EndInit();
            this.tabpScales.ResumeLayout(false);
            this.holderScales.ResumeLayout(false);
            this.tabpCheckoutScales.ResumeLayout(false);
            this.holderCheckoutScales.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabpSCO.ResumeLayout(false);
            this.tabpSCO.PerformLayout();
            this.holderReaderQR.ResumeLayout(false);
            this.ResumeLayout(false);

        }
	}
}
