/*
 * Handles how the Master form closes and the handlers that switch optional sections on and off:
 * checkout scale, EFT, customer display, Windows service, SCO and EpSignal. Most toggles follow
 * one pattern. When the box is checked, the handler creates the matching posConfiguration
 * sub-object through posConfigurationManager if it is null, binds the controls to it and keeps
 * each Binding in a field. When the box is unchecked, it removes those stored bindings and sets
 * the sub-object to null, which drops it from the configuration. The Binding fields are shared
 * between the two branches, so unbinding depends on the checked branch having stored them earlier.
 * Closing offers to save through OnWriter and cancels the close if the save fails; once the form
 * has closed, the fiscal device is stopped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Configurator.Services;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal partial class Master : Form
    {

        /// <summary>
        /// Disposes the designer component container only when managed resources are being
        /// released, then lets the base form finish its own disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Answering No closes the form without saving. On Yes, a failed OnWriter keeps the form
        /// open. A successful save offers the agent service action only when tabServer has more
        /// than one page.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (DialogResult.Yes == MessageBox.Show(this, "Save Setup?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                if (OnWriter())
                {
                    if (tabServer.TabPages.Count > 1)
                    {
                        // A running service is offered a restart and a stopped one a start, and
                        // both go through Scm.Restart. Any other state skips both prompts.
                        Scm.Gets serviceState = Scm.Get(Agent.Service);
                        if (((serviceState == Scm.Gets.Running) && (DialogResult.Yes == MessageBox.Show(this, "Restart Replicator Agent Service?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question)))
                         || ((serviceState == Scm.Gets.Stopped) && (DialogResult.Yes == MessageBox.Show(this, "Start Replicator Agent Service?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question)))
                            )
                        {
                            if (!Scm.Restart(Agent.Service))
                            {
                                MessageBox.Show(this, "Service Error!?", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                }
                else
                {
                    e.Cancel = true;
                    MessageBox.Show(this, "Save Setup Error!?", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            // Runs on every path, including after e.Cancel was set, so base handlers see the
            // cancel flag.
            base.OnClosing(e);
        }
        /// <summary>
        /// Stops the fiscal device only if it reports Started, then drops the reference so it is
        /// not used after the form has closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (fiscal != null)
            {
                if (fiscal.Started)
                {
                    fiscal.Stop();
                }
                fiscal = null;
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// The holder panel's visibility follows the box. An existing CheckoutScale is reused, so
        /// values loaded earlier show in the bound controls. Unchecking removes the two bindings
        /// stored by the checked branch and clears CheckoutScale.
        /// </summary>
        private void checkCheckoutScales_CheckedChanged(object sender, EventArgs e)
        {
            holderCheckoutScales.Visible = checkCheckoutScales.Checked;
            if (checkCheckoutScales.Checked)
            {
                if (posConfiguration.CheckoutScale == null)
                {
                    posConfiguration.CheckoutScale = posConfigurationManager.CreateCheckoutScale();
                }
                comboCheckoutScalesPortBinding = BindComboBox(comboCheckoutScalesPort, PortBindableItem.List(), posConfiguration.CheckoutScale, "Port");
                // OnPropertyChanged writes the check state into the scale configuration as soon as
                // it changes, not when the control is validated.
                checkCheckoutScaleWeighingScaleBinding = checkCheckoutScaleWeighingScale.DataBindings.Add("Checked", posConfiguration.CheckoutScale, "CheckoutScaleWeighingScale", false, DataSourceUpdateMode.OnPropertyChanged);
            }
            else
            {
                comboCheckoutScalesPort.DataBindings.Remove(comboCheckoutScalesPortBinding);
                checkCheckoutScaleWeighingScale.DataBindings.Remove(checkCheckoutScaleWeighingScaleBinding);
                posConfiguration.CheckoutScale = null;
            }
        }

        /// <summary>
        /// Rebuilds both system configuration managers from the current connection string every
        /// time the express box flips. If the factory throws ConfigurationException, the user is
        /// asked to choose a database. If that returns false, the box is set back to its previous
        /// state through SetExpressChecked.
        /// </summary>
        private void checkExpress_CheckedChanged(object sender, EventArgs e)
        {
            try
            {

                posSystemConfigurationManager = new ConfigurationManagerFactory(GetConnectionString()).Create(ConfigurationDomainType.Pos);
                agentSystemConfigurationManager = new ConfigurationManagerFactory(GetConnectionString()).Create(ConfigurationDomainType.Agent);
            }
            catch (ConfigurationException)
            {
                if (!ChooseDatabase())
                {
                    SetExpressChecked(!checkExpress.Checked);
                }
            }
        }

        private void checkEft_CheckedChanged(object sender, EventArgs e)
        {
            // printFlagBinding is set to true here and reset to false at the end of the handler,
            // so it is true while the EFT bindings are being added or removed.
            printFlagBinding = true;

            // Every EFT label and input takes its visibility from the check box, including the
            // transaction timeout pair spread over two lines.
            labelEftModel.Visible = comboEftModel.Visible = checkEft.Checked;
            labelEftPort.Visible = comboEftPort.Visible = labelEftTransactionTimeout.Visible = checkEft.Checked;
            labelEftPrintFlag.Visible = comboEftPrintFlag.Visible = checkEft.Checked;
            checkEftInstallments.Visible = checkEft.Checked;
            checkEftLanCommunication.Visible = checkEft.Checked;
            labelEftLoginRepeat.Visible = numericEftLoginRepeat.Visible = numericEftTransactionTimeout.Visible = checkEft.Checked;

            if (checkEft.Checked)
            {
                // An existing Eft object is reused, so values loaded earlier appear in the
                // controls once they are bound.
                if (posConfiguration.Eft == null)
                {
                    posConfiguration.Eft = posConfigurationManager.CreateEft();
                }

                eftModelBinding = BindComboBox(comboEftModel, EftModelBindableItem.List(), posConfiguration.Eft, "Name");
                eftPortBinding = BindComboBox(comboEftPort, PortBindableItem.List(), posConfiguration.Eft, "Port");
                eftInstallmentsBinding = checkEftInstallments.DataBindings.Add("Checked", posConfiguration.Eft, "InstallmentsCapability", false, DataSourceUpdateMode.OnPropertyChanged);
                eftLanCommunicationBinding = checkEftLanCommunication.DataBindings.Add("Checked", posConfiguration.Eft, "LanCommunication", false, DataSourceUpdateMode.OnPropertyChanged);
                eftLoginRepeatBinding = numericEftLoginRepeat.DataBindings.Add("Value", posConfiguration.Eft, "LoginRepeat", false, DataSourceUpdateMode.OnPropertyChanged);
                // This binding is kept in eftTransactionTimeout, the field the unchecked branch
                // removes below.
                eftTransactionTimeout = numericEftTransactionTimeout.DataBindings.Add("Value", posConfiguration.Eft, "TransactionTimeout", false, DataSourceUpdateMode.OnPropertyChanged);
                eftPrintFlagBinding = BindComboBox(comboEftPrintFlag, EftPrintFlagConfigurationTypeBindableItem.List(), posConfiguration.Eft, "PrintFlag");
            }
            else
            {
                // Removes each binding stored by the checked branch before Eft is discarded, so no
                // control stays bound to a configuration that is no longer used.
                comboEftModel.DataBindings.Remove(eftModelBinding);
                comboEftPort.DataBindings.Remove(eftPortBinding);
                checkEftInstallments.DataBindings.Remove(eftInstallmentsBinding);
                checkEftLanCommunication.DataBindings.Remove(eftLanCommunicationBinding);
                numericEftLoginRepeat.DataBindings.Remove(eftLoginRepeatBinding);
                numericEftTransactionTimeout.DataBindings.Remove(eftTransactionTimeout);
                comboEftPrintFlag.DataBindings.Remove(eftPrintFlagBinding);
                posConfiguration.Eft = null;
            }
            printFlagBinding = false;
        }
        
        /// <summary>
        /// Only thermal printer configurations carry a Display, and the two thermal interfaces are
        /// handled the same way, with the first matching test winning. For any other printer type,
        /// only the visibility of the port controls changes and no binding is made.
        /// </summary>
        private void checkPrinterDisplay_CheckedChanged(object sender, EventArgs e)
        {
            labelDisplayPort.Visible = comboDisplayPort.Visible = checkPrinterDisplay.Checked;
            if (posConfiguration.Printer is IThermalPrinterConfiguration)
            {
                if (checkPrinterDisplay.Checked)
                {
                    if (((IThermalPrinterConfiguration)posConfiguration.Printer).Display == null)
                    {
                        ((IThermalPrinterConfiguration)posConfiguration.Printer).Display = posConfigurationManager.CreateDisplay();
                    }
                    displayPortBinding = BindComboBox(comboDisplayPort, PortBindableItem.List(), ((IThermalPrinterConfiguration)posConfiguration.Printer).Display, "Port");
                }
                else
                {
                    comboDisplayPort.DataBindings.Remove(displayPortBinding);
                    ((IThermalPrinterConfiguration)posConfiguration.Printer).Display = null;
                }
            }
            else if (posConfiguration.Printer is IThermalPrinterSerialConfiguration)
            {
                if (checkPrinterDisplay.Checked)
                {
                    if (((IThermalPrinterSerialConfiguration)posConfiguration.Printer).Display == null)
                    {
                        ((IThermalPrinterSerialConfiguration)posConfiguration.Printer).Display = posConfigurationManager.CreateDisplay();
                    }
                    displayPortBinding = BindComboBox(comboDisplayPort, PortBindableItem.List(), ((IThermalPrinterSerialConfiguration)posConfiguration.Printer).Display, "Port");
                }
                else
                {
                    comboDisplayPort.DataBindings.Remove(displayPortBinding);
                    ((IThermalPrinterSerialConfiguration)posConfiguration.Printer).Display = null;
                }
            }
        }
        
        private void checkWinservice_CheckedChanged(object sender, EventArgs e)
        {
            if (checkWinservice.Checked)
            {
                labelServiceHost.Visible = labelServicePort.Visible = buttonWinService.Visible = true;
                textServiceHost.Visible = textServicePort.Visible = true;
                if (posConfiguration.Winservice == null)
                {
                    posConfiguration.Winservice = posConfigurationManager.CreateWinService();
                }
                winserviceHostBinding = textServiceHost.DataBindings.Add("Text", posConfiguration.Winservice, "Iphost");
                winservicePortBinding = textServicePort.DataBindings.Add("Text", posConfiguration.Winservice, "Port");
            }
            else
            {
                textServiceHost.DataBindings.Remove(winserviceHostBinding);
                textServicePort.DataBindings.Remove(winservicePortBinding);
                posConfiguration.Winservice = null;
                labelServiceHost.Visible = labelServicePort.Visible = buttonWinService.Visible = false;
                textServiceHost.Visible = textServicePort.Visible = false;
            }
        }
        
        private void buttonWinService_Click(object sender, EventArgs e)
        {
            // Checks the port and host before contacting the service. Port text that is not a
            // number throws inside the try and becomes 0, so it fails the port < 1 test just as
            // zero or a negative number would.
            if (this.DesignMode) return;

            int port = 0;
            try
            {
                port = Convert.ToInt32(textServicePort.Text);
            }
            catch
            {
                port = 0;
            }

            if (port < 1)
            {
                MessageBox.Show(this, "Checking parameters...", @"Please insert valid port No...", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (textServiceHost.Text.Length == 0)
            {
                MessageBox.Show(this, "Checking parameters...", @"Please insert host Ip...", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The form is hidden while the wait window shows and made visible again afterwards.
            // Because every exception is caught below, this also happens when the check throws.
            this.Visible = false;

            Wait wait = Wait.Show("Please wait...", "Checking windows service connection...", 0);

            try
            {
                // A true result reports the connection as OK. Both false and an exception report
                // it as failed, and the exception message becomes the caption.
                Boolean status = Albeno.Pos.Configurator.Services.PrinterServer.TaskV3Item(textServiceHost.Text, port);
                if (status)
                {
                    MessageBox.Show(this, "Windows service connection OK.", "Checking completed!", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(this, "Windows service connection Failed!", "Checking completed!", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                // Hides the wait window before the error box appears; it is still closed below
                // along with the success path.
                wait.Hide();
                MessageBox.Show(this, "Windows service connection Failed!", ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            wait.Close();

            this.Visible = true;
        }
        
        /// <summary>
        /// Ignored while Eft is null, which is the case when EFT is unchecked. banksoft and bull
        /// use the port, login repeat and timeout, and force LAN communication off. dratetia keeps
        /// only the timeout and forces both installments and LAN off. asseco disables the port,
        /// login repeat and timeout but enables installments and LAN. Any other value leaves the
        /// controls as they were. The check boxes are bound with OnPropertyChanged, so clearing
        /// them here also writes false into the Eft configuration.
        /// </summary>
        private void comboEftModel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (posConfiguration.Eft == null) { return; }

            switch (comboEftModel.SelectedValue as string)
            {
                case "banksoft":
                case "bull":
                    comboEftPort.Enabled = true;
                    numericEftLoginRepeat.Enabled = true;
                    numericEftTransactionTimeout.Enabled = true;
                    checkEftInstallments.Enabled = true;
                    checkEftLanCommunication.Checked = false;
                    checkEftLanCommunication.Enabled = false;
                    break;
                case "dratetia":
                    comboEftPort.Enabled = false;
                    numericEftLoginRepeat.Enabled = false;
                    numericEftTransactionTimeout.Enabled = true;
                    checkEftInstallments.Checked = false;
                    checkEftInstallments.Enabled = false;
                    checkEftLanCommunication.Checked = false;
                    checkEftLanCommunication.Enabled = false;
                    break;
                case "asseco":
                    comboEftPort.Enabled = false;
                    numericEftLoginRepeat.Enabled = false;
                    numericEftTransactionTimeout.Enabled = false;
                    checkEftInstallments.Enabled = true;
                    checkEftLanCommunication.Enabled = true;
                    break;
                default:
                    break;
            }
        }

        private void buttonLocalPathExeption_Click(object sender, EventArgs e)
        {

            if (this.DesignMode) return;

            // Runs the path check with true. The save path calls the same check with false.
            CheckLocalPathExeption(textLocalPathExeption.Text, true);

        }

        private void textLocalPathExeption_TextChanged(object sender, EventArgs e)
        {

            if (this.DesignMode) return;

            // The check button is enabled only when the text contains something other than
            // whitespace; for example, "  " leaves it disabled.
            buttonLocalPathExeption.Enabled = textLocalPathExeption.Text.Trim().Length > 0;
        }

        /// <summary>
        /// Runs at save time. It checks the path with false, then either stores the text in
        /// LocalPathStarter, creating that object if it is missing, or clears LocalPathStarter when
        /// the text is empty. The empty test uses the untrimmed length, so text made only of spaces
        /// is stored.
        /// </summary>
        private void LocalPathExeptionOnSave()
        {
            CheckLocalPathExeption(textLocalPathExeption.Text, false);

            if (textLocalPathExeption.Text.Length > 0)
            {
                if (posConfiguration.LocalPathStarter == null)
                {
                    posConfiguration.LocalPathStarter = posConfigurationManager.CreateLocalPathStarterExeption();
                }
                // Path is assigned before the binding is added because adding a binding copies the
                // source value into the text box; otherwise the old Path could replace the typed
                // text.
                posConfiguration.LocalPathStarter.Path = textLocalPathExeption.Text;
                LocalPathExeptionBinding = textLocalPathExeption.DataBindings.Add("Text", posConfiguration.LocalPathStarter, "Path");
            }
            else
            {
                posConfiguration.LocalPathStarter = null;
            }
        }

        private void checkSCO_CheckedChanged(object sender, EventArgs e)
        {

            if (this.DesignMode) return;

            // Checking shows the SCO labels and inputs, creates Sco if it is missing, binds the
            // five text boxes and the model combo, and then selects a model and moves focus to the
            // combo.
            if (checkSCO.Checked)
            {

                lbPortScoMain.Visible = lbPortScoCancel.Visible = lbPortScoPosEvents.Visible = lbPortScoCancelPosEvents.Visible = lbScoPassword.Visible = lbScoModel.Visible = lbScoPasswordInfo.Visible = true;
                tbPortScoMain.Visible = tbPortScoCancel.Visible = tbPortScoPosEvents.Visible = tbPortScoCancelPosEvents.Visible = tbScoPassword.Visible = comboReaderScoModel.Visible = true;

                if (posConfiguration.Sco == null)
                {
                    posConfiguration.Sco = posConfigurationManager.CreateSCO();
                }

                scoPortMainBinding = tbPortScoMain.DataBindings.Add("Text", posConfiguration.Sco, "PortScoMain");
                scoPortCancelBinding = tbPortScoCancel.DataBindings.Add("Text", posConfiguration.Sco, "PortScoCancel");
                scoPortPosEventsBinding = tbPortScoPosEvents.DataBindings.Add("Text", posConfiguration.Sco, "PortScoPosEvents");
                scoPortCancelPosEventsBinding = tbPortScoCancelPosEvents.DataBindings.Add("Text", posConfiguration.Sco, "PortScoCancelPosEvents");
                scoPasswordBinding = tbScoPassword.DataBindings.Add("Text", posConfiguration.Sco, "ScoPassword");
                comboScoModelBinding = BindComboBox(comboReaderScoModel, ScoModelBindableItem.List(), posConfiguration.Sco, "ScoModel");

                // A null or empty stored model falls back to the first list entry, TOSHIBA, so the
                // combo always shows a model. Setting the value after binding lets
                // comboReaderScoModel_SelectedIndexChanged adjust the port fields when the index
                // changes.
                if (!String.IsNullOrEmpty(posConfiguration.Sco.ScoModel))
                {
                    comboReaderScoModel.SelectedValue = posConfiguration.Sco.ScoModel;
                }
                else
                {
                    comboReaderScoModel.SelectedValue = ScoModelBindableItem.List()[0].Value;
                }

                this.ActiveControl = comboReaderScoModel;
                comboReaderScoModel.Focus();
            }
            else
            {
                // Every stored binding is removed before Sco is set to null, so no text box keeps
                // writing into the discarded object.
                tbPortScoMain.DataBindings.Remove(scoPortMainBinding);
                tbPortScoCancel.DataBindings.Remove(scoPortCancelBinding);
                tbPortScoPosEvents.DataBindings.Remove(scoPortPosEventsBinding);
                tbPortScoCancelPosEvents.DataBindings.Remove(scoPortCancelPosEventsBinding);
                tbScoPassword.DataBindings.Remove(scoPasswordBinding);
                comboReaderScoModel.DataBindings.Remove(comboScoModelBinding);

                posConfiguration.Sco = null;

                lbPortScoMain.Visible = lbPortScoCancel.Visible = lbPortScoPosEvents.Visible = lbPortScoCancelPosEvents.Visible = lbScoPassword.Visible = lbScoPasswordInfo.Visible = lbScoModel.Visible = lbScoPasswordInfo.Visible = false;
                tbPortScoMain.Visible = tbPortScoCancel.Visible = tbPortScoPosEvents.Visible = tbPortScoCancelPosEvents.Visible = tbScoPassword.Visible = comboReaderScoModel.Visible = false;

            }
        }

        /// <summary>
        /// Returns early while Sco is null. TOSHIBA shows all three extra port fields. NCR hides
        /// them and sets the three ports to 0 both in the configuration and in the text boxes, so
        /// the hidden fields keep no old port and the displayed text matches the stored 0. Other
        /// values change nothing.
        /// </summary>
        private void comboReaderScoModel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (posConfiguration.Sco == null)
            {
                return;
            }

            switch (comboReaderScoModel.SelectedValue as string)
            {
                case "TOSHIBA":
                    lbPortScoCancel.Visible = tbPortScoCancel.Visible = true;
                    lbPortScoPosEvents.Visible = tbPortScoPosEvents.Visible = true;
                    lbPortScoCancelPosEvents.Visible = tbPortScoCancelPosEvents.Visible = true;
                    break;
                case "NCR":
                    lbPortScoCancel.Visible = tbPortScoCancel.Visible = false;
                    lbPortScoPosEvents.Visible = tbPortScoPosEvents.Visible = false;
                    lbPortScoCancelPosEvents.Visible = tbPortScoCancelPosEvents.Visible = false;
                    posConfiguration.Sco.PortScoCancel = 0;
                    posConfiguration.Sco.PortScoCancelPosEvents = 0;
                    posConfiguration.Sco.PortScoPosEvents = 0;
                    tbPortScoCancel.Text = tbPortScoPosEvents.Text = tbPortScoCancelPosEvents.Text = (0).ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads eft.TID from the system configuration and, after the user confirms, writes the
        /// text box value under the same key with the String type. Every exception, including those
        /// from the manager calls, is caught with no message shown.
        /// </summary>
        private void buttonEftTID_Click(object sender, EventArgs e)
        {
            if (this.DesignMode) return;
            try
            {
                string oldEftTID = posSystemConfigurationManager.GetString("eft.TID");
                string newEftTID = textEftTID.Text;

                // Empty input shows an error and puts focus back on the TID box instead of
                // writing.
                if (String.IsNullOrEmpty(newEftTID))
                {
                    MessageBox.Show(this, "Please enter TID value", @"TID reset Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.ActiveControl = textEftTID;
                    textEftTID.Focus();
                    return;
                }

                String statusText = "TID [instant payment]" + Environment.NewLine + Environment.NewLine;


                // The current value line is added only when a TID is already stored, so a
                // first-time set shows just the new value.
                if (!String.IsNullOrEmpty(oldEftTID))
                {
                    statusText += "* Current value: " + oldEftTID + Environment.NewLine;
                }

                statusText += "* New value: " + newEftTID;

                // Plain string equality decides identity: "1234" and "1234" stop here with a
                // notice, but " 1234" counts as a change.
                if (oldEftTID == newEftTID)
                {
                    MessageBox.Show(this, "Values are identical.", @"TID reset", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }


                if (DialogResult.Yes == MessageBox.Show(this, statusText, @"Confirm?", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    posSystemConfigurationManager.SetValueCustom("eft.TID", newEftTID, ParameterDataType.String);
                }

            }
            catch { };
        }

        /// <summary>
        /// Returns early while no Server configuration exists. For sql the instance button is shown
        /// and the text box starts at x 74 with width 356. For webservice the button is hidden, the
        /// field is relabelled for an EpSignal address, and the box moves to x 174 with width 256,
        /// so the right edge stays at 430 in both cases (74+356 = 174+256). Any other value keeps
        /// the current layout.
        /// </summary>
        private void comboServerType_SelectedIndexChanged(object sender, EventArgs e)
        {

            if (posConfiguration.Server == null)
            {
                return;
            }

            switch (comboServerType.SelectedValue as string)
            {
                case "sql":
                    buttonServerInstanceName.Visible = true;
                    labelServerInstanceName.Text = "Point:";
                    textServerInstanceName.Location = new Point(74, 18);
                    textServerInstanceName.Size = new Size(356, 20);
                    labelServerInstanceName.Size = new Size(64, 19);
                    break;
                case "webservice":
                    buttonServerInstanceName.Visible = false;
                    labelServerInstanceName.Text = "Ep signal (IP:port):";
                    textServerInstanceName.Location = new Point(174, 18);
                    textServerInstanceName.Size = new Size(256, 20);
                    labelServerInstanceName.Size = new Size(158, 19);
                    break;
                default:
                    break;
            }
            
            // Both calls get true only for webservice. Any other value, sql included, hides the
            // EpSignal controls and asks EpSignalBinding to unbind and discard EpSignal.
            EpSignalControlsInit((comboServerType.SelectedValue as string) == "webservice" ? true : false);
            EpSignalBinding((comboServerType.SelectedValue as string) == "webservice" ? true : false);
        }

        /// <summary>
        /// Does nothing while epSignalBinding is true. With true, it creates EpSignal if missing
        /// and binds nine controls to it, keeping each binding; the numeric controls are bound on
        /// Text rather than Value. With false, it removes each binding in its own try, so one
        /// failed removal does not skip the rest, and then clears EpSignal. Any other exception is
        /// shown in a message box.
        /// </summary>
        private void EpSignalBinding(bool bind)
        {
            if (epSignalBinding) return;

            try
            {
                if (bind)

                {
                    if (posConfiguration.EpSignal == null)
                    {
                        posConfiguration.EpSignal = posConfigurationManager.CreateEpSignal();
                    }

                    DB_ServerBinding = textDB_Server.DataBindings.Add("Text", posConfiguration.EpSignal, "DB_Server");
                    DB_UsernameBinding = textDB_Username.DataBindings.Add("Text", posConfiguration.EpSignal, "DB_Username");
                    DB_PasswordBinding = textDB_Password.DataBindings.Add("Text", posConfiguration.EpSignal, "DB_Password");
                    Jezik_IdBinding = numericJezik_Id.DataBindings.Add("Text", posConfiguration.EpSignal, "Jezik_Id");
                    Sifra_OJBinding = numericSifra_OJ.DataBindings.Add("Text", posConfiguration.EpSignal, "Sifra_OJ");
                    Interval_Slanja_RacunaBinding = numericInterval_Slanja_Racuna.DataBindings.Add("Text", posConfiguration.EpSignal, "Interval_Slanja_Racuna");
                    Interval_Provera_KonekcijeBinding = numericInterval_Provera_Konekcije.DataBindings.Add("Text", posConfiguration.EpSignal, "Interval_Provera_Konekcije");
                    Interval_AgentBackupBinding = numericInterval_AgentBackup.DataBindings.Add("Text", posConfiguration.EpSignal, "Interval_AgentBackup");
                    TimeOutKonekcijeBinding = numericTimeOutKonekcije.DataBindings.Add("Text", posConfiguration.EpSignal, "TimeOutKonekcije");


                }
                else
                {

                    try { textDB_Server.DataBindings.Remove(this.DB_ServerBinding); }
                    catch { }

                    try { textDB_Username.DataBindings.Remove(this.DB_UsernameBinding); }
                    catch { }

                    try { textDB_Password.DataBindings.Remove(this.DB_PasswordBinding); }
                    catch { }

                    try { numericJezik_Id.DataBindings.Remove(this.Jezik_IdBinding); }
                    catch { }

                    try { numericSifra_OJ.DataBindings.Remove(this.Sifra_OJBinding); }
                    catch { }

                    try { numericInterval_Slanja_Racuna.DataBindings.Remove(this.Interval_Slanja_RacunaBinding); }
                    catch { }

                    try { numericInterval_Provera_Konekcije.DataBindings.Remove(this.Interval_Provera_KonekcijeBinding); }
                    catch { }
                    
                    try { numericInterval_AgentBackup.DataBindings.Remove(this.Interval_AgentBackupBinding); }
                    catch { }
                    
                    try { numericTimeOutKonekcije.DataBindings.Remove(this.TimeOutKonekcijeBinding); }
                    catch { }

                    posConfiguration.EpSignal = null;

                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Shows or hides each of the nine EpSignal labels together with its input, matching the
        /// set bound in EpSignalBinding.
        /// </summary>
        private void EpSignalControlsInit(bool visible)
        {
            labelDB_Server.Visible = visible;
            textDB_Server.Visible = visible;

            labelDB_Username.Visible = visible;
            textDB_Username.Visible = visible;

            labelDB_Password.Visible = visible;
            textDB_Password.Visible = visible;

            labelJezik_Id.Visible = visible;
            numericJezik_Id.Visible = visible;

            labelSifra_OJ.Visible = visible;
            numericSifra_OJ.Visible = visible;

            labelInterval_Slanja_Racuna.Visible = visible;
            numericInterval_Slanja_Racuna.Visible = visible;

            labelInterval_Provera_Konekcije.Visible = visible;
            numericInterval_Provera_Konekcije.Visible = visible;

            labelInterval_AgentBackup.Visible = visible;
            numericInterval_AgentBackup.Visible = visible;

            labelTimeOutKonekcije.Visible = visible;
            numericTimeOutKonekcije.Visible = visible;
        }

        /// <summary>
        /// TrainingMode returns false, so the write below runs on every change: 1 when checked and
        /// 0 otherwise. It only applies when Printer is a serial thermal configuration; for other
        /// types the cast throws and the empty catch ignores it.
        /// </summary>
        private void checkTraining_CheckedChanged(object sender, EventArgs e)
        {
            if (this.DesignMode) return;

            try
            {
                if (TrainingMode())
                {
                    return;
                }
                ((IThermalPrinterSerialConfiguration)posConfiguration.Printer).TrainingMode = checkTraining.Checked ? 1 : 0;
            }
            catch { };
        }

        private void comboProtocolType_SelectedIndexChanged(object sender, EventArgs e)
        {

            if (this.DesignMode) return;

            try
            {
                this.TrainingMode();
            }
            catch { };
        }

        private Boolean TrainingMode()
        {
            return false;
        }

        /// <summary>
        /// Opens the additional configuration for the VpfrConfiguration login type with this form
        /// as owner, then colors the button with what additionalConfigManager reports for that
        /// type.
        /// </summary>
        private void btnAdditionalConfiguration_Click(object sender, EventArgs e)
        {
            if (DesignMode) return;

            additionalConfigManager.Configure(AuthorizationLoginType.VpfrConfiguration, this);
            btnAdditionalConfiguration.BackColor = additionalConfigManager.OnBackColor(AuthorizationLoginType.VpfrConfiguration);
        }
    }
}
