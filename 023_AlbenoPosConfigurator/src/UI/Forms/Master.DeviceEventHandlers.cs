/*
 * Event handlers of the configurator's main form that tie checkboxes, radio buttons and combo
 * boxes to sections of the shared posConfiguration object and drive the printer device held in
 * fiscal. Ticking an option creates its configuration section through posConfigurationManager when
 * it is absent and adds data bindings whose Binding objects are kept in form fields. Unticking
 * removes those same bindings and sets the section to null. Choosing a printer model rebuilds
 * posConfiguration.Printer, rebinds the printer controls and picks a new fiscal device. The detect
 * button then sets the baud rate, starts that device, reads its status, tariffs and identity, and
 * records the first used tariff that setup later requires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Albeno.Commons.Threading;
using Albeno.Pos.Configuration;
using Albeno.Pos.Configurator.Devices;
using Albeno.Pos.Configurator.Formats;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal partial class Master : Form
    {
        #region Printer

        /// <summary>
        /// Chooses the serial baud rate from the printer name, and only for fiscal printer
        /// configurations; other configurations are left untouched. It starts from 19200 and later
        /// matches overwrite it, so fp200 gives 57600, fpe200 gives 38400, fp700cg gives 115200 and
        /// the four mk models give 9600. For fp600 and for the name in
        /// PrinterDistinctionOnLineFiscalize.srbFiscalization, the rate comes from the baud rate
        /// combo and falls back to 57600 or 19200 when reading the selection fails. Any other name
        /// keeps 19200.
        /// </summary>
        private void SetBaudRate()
        {
            if (posConfiguration.Printer is IFiscalPrinterConfiguration)
            {
                IFiscalPrinterConfiguration printer = posConfiguration.Printer as IFiscalPrinterConfiguration;

                // This is the default rate. Every later match below replaces it, and names that
                // match none of the checks keep it.
                printer.BaudRate = 19200;

                if (printer.Name == "fp200")
                {
                    printer.BaudRate = 57600;
                }

                if (printer.Name == "fp600")
                {
                    try
                    {
                        // A null selection, or an item that is not a FiscalBaudRatetBindableItem,
                        // throws here, and the catch then applies this model's fallback rate.
                        printer.BaudRate = ((FiscalBaudRatetBindableItem)comboPrinterBaudRate.SelectedItem).Value;
                    }
                    catch
                    {
                        printer.BaudRate = 57600;
                    }
                }

                // Both sides are lowered before comparing, so a name that differs from
                // srbFiscalization only in letter case still takes its rate from the combo. The
                // fp600 check above compares exactly.
                if (printer.Name.ToLower() == PrinterDistinctionOnLineFiscalize.srbFiscalization.ToLower())
                {
                    try
                    {
                        printer.BaudRate = ((FiscalBaudRatetBindableItem)comboPrinterBaudRate.SelectedItem).Value;
                    }
                    catch
                    {
                        printer.BaudRate = 19200;
                    }
                }

                if (printer.Name == "fpe200")
                {
                    printer.BaudRate = 38400;
                }

                if (printer.Name == "fp700cg")
                {
                    printer.BaudRate = 115200;
                }

                // Each of these four names gets 9600. The == comparison is ordinal and
                // case-sensitive, so fp550mk_V2 must match exactly.
                if (printer.Name == "fp550mk" || printer.Name == "fp550mk_V2" || printer.Name == "fp700mk" || printer.Name == "fx1300mk")
                {
                    printer.BaudRate = 9600;
                }
            }
        }

        /// <summary>
        /// Checks or detects the selected printer. A checker from FiscalCheckerFactory runs first:
        /// an error paints the button salmon and stops, while a checker reporting StopCheck paints
        /// it green, shows its PrinterModelId and ends the click. Printers accepted by
        /// printerOnLineFiscalize.Validated only get a notice. Otherwise, when fiscal exists and is
        /// not yet started, it is started on the configured port and queried step by step. The
        /// printer panel opens with the device left running only when every query succeeds.
        /// </summary>
        private void buttonPrinter_Click(Object sender, EventArgs e)
        {
            var detector = new FiscalCheckerFactory().Create(posConfiguration.Printer);
            var checkError = detector.CheckStatus(fiscal);

            // The model id label is cleared before every check, so a result from an earlier
            // printer does not stay visible.
            lbThermalPrinterID.Text = string.Empty;
            lbThermalPrinterID.Visible = false;

            if (checkError != null)
            {
                buttonPrinter.BackColor = System.Drawing.Color.Salmon;
                MessageBox.Show(this, checkError.Message, "Printer communication checked.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // StopCheck means the checker has finished the job itself, so the fiscal start and
            // query sequence below is skipped.
            if (detector.StopCheck)
            {
                buttonPrinter.BackColor = System.Drawing.Color.ForestGreen;
                lbThermalPrinterID.Text = detector.PrinterModelId.ToString();
                lbThermalPrinterID.Visible = true;
                return;
            }

            if (printerOnLineFiscalize.Validated(posConfiguration.Printer))
            {
                MessageBox.Show("...no function is provided for this type of printer");
                return;
            }

            // A started device counts as already detected. The device is stopped and the button
            // re-enabled only by the port reset, which runs on port, model or tab changes.
            if ((fiscal != null) && !fiscal.Started)
            {
                Errors error = null;
                Wait wait = Wait.Show("Please wait...", "Connecting to printer...", 0);

                // The lists are cleared before the attempt, so a failed detection leaves them
                // empty instead of showing the previous printer's flags and tariffs.
                listPrinterFlags.Items.Clear();
                listPrinterTariffs.Items.Clear();

                try
                {
                    // The baud rate must be set before Start, because the port object below is
                    // built from printer.BaudRate.
                    SetBaudRate();

                    if (posConfiguration.Printer is IFiscalPrinterConfiguration)
                    {
                        IFiscalPrinterConfiguration printer = posConfiguration.Printer as IFiscalPrinterConfiguration;
                        // The port number and rate are cast to uint for the serial Port.
                        // Non-fiscal configurations start with a null port instead.
                        error = fiscal.Start(new Devices.Serials.Port((uint)printer.Port, (uint)printer.BaudRate));
                    }
                    else
                    {
                        error = fiscal.Start(null);
                    }

                    // Each query runs only if the previous one returned no error, so error ends up
                    // holding the first failure. The tariffs and detects objects passed in are
                    // read below only after all three queries succeed.
                    if (error == null)
                    {
                        if ((error = fiscal.Status()) == null)
                        {
                            if ((error = fiscal.Tariffs(tariffs)) == null)
                            {
                                if ((error = fiscal.Detects(detects)) == null)
                                {
                                    // Each device flag that is set adds one line to the flags
                                    // list, and several lines can appear together.
                                    if (fiscal.Bit3)
                                    {
                                        listPrinterFlags.Items.Add("Display Error");
                                    }

                                    if (fiscal.Error)
                                    {
                                        listPrinterFlags.Items.Add("General Error");
                                    }

                                    if (fiscal.ErrorModule)
                                    {
                                        listPrinterFlags.Items.Add("Module Error");
                                    }

                                    if (fiscal.Fiscalized)
                                    {
                                        listPrinterFlags.Items.Add("Fiscalized");
                                    }

                                    if (fiscal.HasReceipt)
                                    {
                                        listPrinterFlags.Items.Add("Receipt Opened");
                                    }

                                    if (fiscal.HasDocument)
                                    {
                                        listPrinterFlags.Items.Add("Document Opened");
                                    }

                                    textPrinterDetected.Text = detects.Serial;
                                    // The text is green when the serial read from the printer
                                    // equals the serial typed in the form and maroon otherwise.
                                    // The comparison is exact and case-sensitive.
                                    textPrinterDetected.ForeColor = textPrinterDetected.Text.Equals(textPrinterSerial.Text) ? System.Drawing.Color.Green : System.Drawing.Color.Maroon;
                                    textPrinterOwner.Text = detects.Owner;
                                    textPrinterVersion.Text = detects.Version;

                                    // tariff holds the zero-based index of the first used tariff,
                                    // or -1 when none is used. Printer setup refuses to run while
                                    // it is -1.
                                    tariff = -1;

                                    for (int i = 0; i < tariffs.Tariff.Length; i++)
                                    {
                                        if (tariffs.Used[i])
                                        {
                                            // Tariffs are listed one-based with two decimals in
                                            // Digits.Local format. For example, if indexes 0 and 1
                                            // are unused and index 2 holds 20, the list gets "[3]
                                            // = " followed by 20 with two decimals and "%", and
                                            // tariff becomes 2.
                                            listPrinterTariffs.Items.Add("[" + (i + 1) + "] = " + tariffs.Tariff[i].ToString("N2", Digits.Local) + "%");

                                            if (tariff == -1)
                                            {
                                                tariff = i;
                                            }
                                        }
                                    }

                                    // On success the detect button is disabled so the running
                                    // device is not started again. The wait window is closed here
                                    // because the early return skips the cleanup below.
                                    buttonPrinter.Enabled = false;
                                    holderPrinter.Visible = true;
                                    SetupFiscalOnDetection();
                                    SetTextOnSetup();
                                    wait.Close();
                                    return;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                // This point is reached on any failed query or exception in the try block. A
                // device that did start is stopped so the next click can start it again.
                if (fiscal.Started)
                {
                    fiscal.Stop();
                }

                // If an exception occurred before any call returned an error, error is still null
                // and no message is shown, only the wait window is closed.
                if (error != null)
                {
                    // The wait window is hidden while the message box is shown and closed after
                    // it.
                    wait.Hide();
                    MessageBox.Show(this, error.Message, "Printer Detection Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                wait.Close();
            }
        }

        /// <summary>
        /// Runs after a successful detection. When the device reports NoSetup, the detected serial
        /// is stored as fp.serial and the current time as pos.finish through
        /// posSystemConfigurationManager. The form's serial field is then filled and the detected
        /// text marked green. Any exception here is caught, so it does not undo the detection.
        /// </summary>
        void SetupFiscalOnDetection()
        {
            try
            {
                if (fiscal.NoSetup)
                {
                    posSystemConfigurationManager.SetString("fp.serial", detects.Serial);
                    posSystemConfigurationManager.SetDateTime("pos.finish", DateTime.Now);

                    textPrinterSerial.Text = detects.Serial;
                    textPrinterDetected.ForeColor = System.Drawing.Color.Green;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Relabels the setup button when the device reports NoSetup. An exception while reading
        /// the flag leaves the label as it was.
        /// </summary>
        void SetTextOnSetup()
        {
            try
            {
                if (fiscal.NoSetup)
                {
                    buttonPrinterSetup.Text = "Setup time";
                }
            }
            catch { }
        }

        /// <summary>
        /// Asks for confirmation using the button's own text, then calls ReportX on the device with
        /// false. An exception is turned into an Errors with a generic message, so returned and
        /// thrown failures both end in the same message box.
        /// </summary>
        private void buttonPrinterReportX_Click(Object sender, EventArgs e)
        {
            if (DialogResult.Yes == MessageBox.Show(this, "Create " + buttonPrinterReportX.Text + "?", "Printer Report Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                Wait wait = Wait.Show("Please wait...", "Creating Printer Report...", 0);

                Errors error = null;

                try
                {
                    error = fiscal.ReportX(false);
                }
                catch
                {
                    error = new Errors("Operational Exception");
                }

                if (error != null)
                {
                    wait.Hide();
                    MessageBox.Show(this, error.Message, "Printer Report Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                wait.Close();
            }
        }

        /// <summary>
        /// Uses the same confirmation, wait and error flow as the X report, but calls ReportZ.
        /// </summary>
        private void buttonPrinterReportZ_Click(Object sender, EventArgs e)
        {
            if (DialogResult.Yes == MessageBox.Show(this, "Create " + buttonPrinterReportZ.Text + "?", "Printer Report Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                Wait wait = Wait.Show("Please wait...", "Creating Printer Report...", 0);

                Errors error = null;

                try
                {
                    error = fiscal.ReportZ();
                }
                catch
                {
                    error = new Errors("Operational Exception");
                }

                if (error != null)
                {
                    wait.Hide();
                    MessageBox.Show(this, error.Message, "Printer Report Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                wait.Close();
            }
        }

        /// <summary>
        /// Runs model-specific setup only when the device has no open receipt or document and
        /// detection found a used tariff; otherwise it shows the matching error. The switch uses
        /// the model combo's value: fp550cg, fp200cg and fp160cg share SetupFp160cg, fp700cg shares
        /// SetupFp600, and unlisted models go to SetupFp150. The four mk models call SetupOnMK,
        /// which takes no changed flag, so changed stays false for them and DarkoReset is not
        /// called.
        /// </summary>
        private void buttonPrinterSetup_Click(Object sender, EventArgs e)
        {
            if (!fiscal.HasReceipt && !fiscal.HasDocument)
            {
                if (tariff != -1)
                {
                    Boolean changed = false;

                    switch ((string)comboPrinterModel.SelectedValue)
                    {
                        case "fp600":
                            SetupFp600(ref changed);
                            break;
                        case "fpe200":
                            SetupFpE200(ref changed);
                            break;
                        case "fp550cg":
                            SetupFp160cg(ref changed);
                            break;
                        case "fp200cg":
                            SetupFp160cg(ref changed);
                            break;
                        case "fp160cg":
                            SetupFp160cg(ref changed);
                            break;
                        case "fp700cg":
                            SetupFp600(ref changed);
                            break;
                        case "fp100bhrs":
                            SetupFp100bfrs(ref changed);
                            break;
                        case "fp550mk":
                        case "fp550mk_V2":
                        case "fp700mk":
                        case "fx1300mk":
                            SetupOnMK();
                            break;
                        default:
                            SetupFp150(ref changed);
                            break;
                    }

                    // Silent reset
                    if (changed)
                    {
                        // Only setup methods that set changed through their ref argument lead
                        // here.
                        DarkoReset();
                    }
                }
                else
                {
                    MessageBox.Show(this, "No Active Tariff!", "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show(this, "Opened Document/Receipt!", "Printer Setup Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Server

        /// <summary>
        /// Passes the trimmed instance name to Check, the same helper the WposModel1 point button
        /// uses.
        /// </summary>
        private void buttonServerPoint_Click(Object sender, EventArgs e)
        {
            Check(textServerInstanceName.Text.Trim());
        }

        #endregion

        #region WposModel1

        private void buttonWposModel1Point_Click(Object sender, EventArgs e)
        {
            Check(textWposModel1Point.Text.Trim());
        }

        #endregion

        #region Agents

        /// <summary>
        /// Each agent checkbox only enables or disables its own numeric field. Disabling a field
        /// does not change its value.
        /// </summary>
        private void checkAgent1_CheckedChanged(Object sender, EventArgs e)
        {
            numericAgent1.Enabled = checkAgent1.Checked;
        }

        private void checkAgent2_CheckedChanged(Object sender, EventArgs e)
        {
            numericAgent2.Enabled = checkAgent2.Checked;
        }

        private void checkAgent3_CheckedChanged(Object sender, EventArgs e)
        {
            numericAgent3.Enabled = checkAgent3.Checked;
        }

        private void checkAgent4_CheckedChanged(Object sender, EventArgs e)
        {
            numericAgent4.Enabled = checkAgent4.Checked;
        }

        private void checkAgent5_CheckedChanged(Object sender, EventArgs e)
        {
            numericAgent5.Enabled = checkAgent5.Checked;
        }

        private void checkAgent6_CheckedChanged(Object sender, EventArgs e)
        {
            numericAgent6.Enabled = checkAgent6.Checked;
        }

        private void checkAgent7_CheckedChanged(Object sender, EventArgs e)
        {
            numericAgent7.Enabled = checkAgent7.Checked;
        }

        private void checkAgent8_CheckedChanged(Object sender, EventArgs e)
        {
            numericAgent8.Enabled = checkAgent8.Checked;
        }

        private void checkAgent9_CheckedChanged(Object sender, EventArgs e)
        {
            numericAgent9.Enabled = checkAgent9.Checked;
        }

        #endregion

        #region Services

        /// <summary>
        /// Shows the cards panel and the alternate-track option along with the checkbox. Checking
        /// creates InternalCards when it is absent and binds the URL and alternate-track controls
        /// to it, keeping both Binding objects. Unchecking removes exactly those bindings and
        /// discards the section, so its values are lost.
        /// </summary>
        private void checkCards_CheckedChanged(Object sender, EventArgs e)
        {
            checkCardsAlter.Visible = holderCards.Visible = checkCards.Checked;

            if (checkCards.Checked)
            {
                if (posConfiguration.InternalCards == null)
                {
                    posConfiguration.InternalCards = posConfigurationManager.CreateInternalCards();
                }

                textCardsUrlBinding = textCardsUrl.DataBindings.Add("Text", posConfiguration.InternalCards, "ServerUrl");
                checkCardsAlterBinding = checkCardsAlter.DataBindings.Add("Checked", posConfiguration.InternalCards, "UseAlterTrack");
            }
            else
            {
                // Removing the stored bindings lets the next check add them again. WinForms throws
                // when a second binding is added for a control property that is already bound.
                textCardsUrl.DataBindings.Remove(textCardsUrlBinding);
                checkCardsAlter.DataBindings.Remove(checkCardsAlterBinding);

                // Setting the section to null drops it from the configuration. Checking again
                // creates a fresh section from the manager.
                posConfiguration.InternalCards = null;
            }
        }

        /// <summary>
        /// Kpos and Spos exclude each other and both go with the Wpos radio. Checking Kpos selects
        /// radioWpos and unchecks Spos, whose own handler then removes its binding and section. The
        /// Kpos controls are shown and bound to the Kpos section, which is created on demand.
        /// Unchecking resets the sector to 1 while it is still bound, then removes both bindings
        /// and drops the section.
        /// </summary>
        private void checkKpos_CheckedChanged(Object sender, EventArgs e)
        {
            if (checkKpos.Checked)
            {
                if (!radioWpos.Checked)
                {
                    radioWpos.Checked = true;
                }

                if (checkSpos.Checked)
                {
                    checkSpos.Checked = false;
                }

                labelKposWpos.Visible = labelKposSector.Visible = numericKposSector.Visible = labelKposOff.Visible = trackKposOff.Visible = true;

                if (posConfiguration.Kpos == null)
                {
                    posConfiguration.Kpos = posConfigurationManager.CreateKpos();
                }

                // OnPropertyChanged writes each sector change into DepartmentCode at once. The
                // discount track bar uses the default update mode.
                numericKposSectorBinding = numericKposSector.DataBindings.Add("Value", posConfiguration.Kpos, "DepartmentCode", false, DataSourceUpdateMode.OnPropertyChanged);
                trackKposOffBinding = trackKposOff.DataBindings.Add("Value", posConfiguration.Kpos, "DiscountPercent");
            }
            else
            {
                numericKposSector.Value = 1;

                labelKposWpos.Visible = labelKposSector.Visible = numericKposSector.Visible = labelKposOff.Visible = trackKposOff.Visible = false;

                numericKposSector.DataBindings.Remove(numericKposSectorBinding);
                trackKposOff.DataBindings.Remove(trackKposOffBinding);

                posConfiguration.Kpos = null;
            }
        }

        #endregion

        #region Readers

        /// <summary>
        /// Follows the same create-on-check, bind and unbind-and-null pattern as the other device
        /// options, for the primary reader's port and baud rate.
        /// </summary>
        private void checkReaderPrimary_CheckedChanged(Object sender, EventArgs e)
        {
            holderReaderPrimary.Visible = checkReaderPrimary.Checked;

            if (checkReaderPrimary.Checked)
            {
                if (posConfiguration.ReaderPrimary == null)
                {
                    posConfiguration.ReaderPrimary = posConfigurationManager.CreateReader();
                }

                // BindComboBox returns the binding it adds, and that returned value is what
                // unchecking later removes.
                comboReaderPrimaryPortBinding = BindComboBox(comboReaderPrimaryPort, PortBindableItem.List(), posConfiguration.ReaderPrimary, "Port");
                comboReaderPrimaryBaudRateBinding = BindComboBox(comboReaderPrimaryBaudRate, ReaderBaudRatetBindableItem.List(), posConfiguration.ReaderPrimary, "BaudRate");
            }
            else
            {
                comboReaderPrimaryPort.DataBindings.Remove(comboReaderPrimaryPortBinding);
                comboReaderPrimaryBaudRate.DataBindings.Remove(comboReaderPrimaryBaudRateBinding);

                posConfiguration.ReaderPrimary = null;
            }
        }

        /// <summary>
        /// Works the same way as the primary reader, for the ReaderSecondary section and its own
        /// port and baud rate combos.
        /// </summary>
        private void checkReaderSecondary_CheckedChanged(Object sender, EventArgs e)
        {
            holderReaderSecondary.Visible = checkReaderSecondary.Checked;

            if (checkReaderSecondary.Checked)
            {
                if (posConfiguration.ReaderSecondary == null)
                {
                    posConfiguration.ReaderSecondary = posConfigurationManager.CreateReader();
                }

                comboReaderSecondaryPortBinding = BindComboBox(comboReaderSecondaryPort, PortBindableItem.List(), posConfiguration.ReaderSecondary, "Port");
                comboReaderSecondaryBaudRateBinding = BindComboBox(comboReaderSecondaryBaudRate, ReaderBaudRatetBindableItem.List(), posConfiguration.ReaderSecondary, "BaudRate");
            }
            else
            {
                comboReaderSecondaryPort.DataBindings.Remove(comboReaderSecondaryPortBinding);
                comboReaderSecondaryBaudRate.DataBindings.Remove(comboReaderSecondaryBaudRateBinding);

                posConfiguration.ReaderSecondary = null;
            }
        }

        /// <summary>
        /// Works the same way as the primary reader, for the ReaderQR section.
        /// </summary>
        private void checkReaderQR_CheckedChanged(Object sender, EventArgs e)
        {
            holderReaderQR.Visible = checkReaderQR.Checked;

            if (checkReaderQR.Checked)
            {
                if (posConfiguration.ReaderQR == null)
                {
                    posConfiguration.ReaderQR = posConfigurationManager.CreateReader();
                }

                comboReaderQRPortBinding = BindComboBox(comboReaderQRPort, PortBindableItem.List(), posConfiguration.ReaderQR, "Port");
                comboReaderQRBaudRateBinding = BindComboBox(comboReaderQRBaudRate, ReaderBaudRatetBindableItem.List(), posConfiguration.ReaderQR, "BaudRate");
            }
            else
            {
                comboReaderQRPort.DataBindings.Remove(comboReaderQRPortBinding);
                comboReaderQRBaudRate.DataBindings.Remove(comboReaderQRBaudRateBinding);

                posConfiguration.ReaderQR = null;
            }
        }

        #endregion

        #region Scales

        /// <summary>
        /// The Scale section follows the same pattern, with ScaleBaudRatetBindableItem supplying
        /// its baud rate list.
        /// </summary>
        private void checkScales_CheckedChanged(Object sender, EventArgs e)
        {
            holderScales.Visible = checkScales.Checked;

            if (checkScales.Checked)
            {
                if (posConfiguration.Scale == null)
                {
                    posConfiguration.Scale = posConfigurationManager.CreateScale();
                }

                comboScalesPortBinding = BindComboBox(comboScalesPort, PortBindableItem.List(), posConfiguration.Scale, "Port");
                comboScalesBaudRateBinding = BindComboBox(comboScalesBaudRate, ScaleBaudRatetBindableItem.List(), posConfiguration.Scale, "BaudRate");
            }
            else
            {
                comboScalesPort.DataBindings.Remove(comboScalesPortBinding);
                comboScalesBaudRate.DataBindings.Remove(comboScalesBaudRateBinding);

                posConfiguration.Scale = null;
            }
        }

        #endregion

        #region Servers

        /// <summary>
        /// Shows the server label, type combo and panel along with the checkbox. Checking creates
        /// the Server section on demand and binds type, instance name, logon, company code and
        /// agent IP. Unchecking removes all five bindings before dropping the section.
        /// </summary>
        private void checkServer_CheckedChanged(Object sender, EventArgs e)
        {
            labelServer.Visible = comboServerType.Visible = holderServer.Visible = checkServer.Checked;

            if (checkServer.Checked)
            {
                if (posConfiguration.Server == null)
                {
                    posConfiguration.Server = posConfigurationManager.CreateServer();
                }

                // epSignalBinding is true only while the server type combo is being bound and is
                // set back to false right after.
                epSignalBinding = true;
                serverTypeBinding = BindComboBox(comboServerType, ServerConfigurationTypeBindableItem.List(), posConfiguration.Server, "ServerType");
                epSignalBinding = false;

                serverInstanceNameBinding = textServerInstanceName.DataBindings.Add("Text", posConfiguration.Server, "InstanceName");
                serverLogonBinding = BindComboBox(comboServerLogon, LogonBindableItem.List(), posConfiguration.Server, "Logon");
                serverCompanyCodeBinding = numericServerCompanyCode.DataBindings.Add("Value", posConfiguration.Server, "CompanyCode", false, DataSourceUpdateMode.OnPropertyChanged);
                serverAgentIpBinding = BindComboBox(comboServerAgentIp, LocalIpAddressBindableItem.List(), posConfiguration.Server, "AgentIp");

                // A stored agent IP is selected as it is. Otherwise the first local address from
                // LocalIpAddressBindableItem.List is selected, which assumes the list has at least
                // one entry.
                if (!string.IsNullOrEmpty(posConfiguration.Server.AgentIp))
                {
                    comboServerAgentIp.SelectedValue = posConfiguration.Server.AgentIp;
                }
                else
                {
                    comboServerAgentIp.SelectedValue = LocalIpAddressBindableItem.List()[0].Value;
                }
            }
            else
            {
                textServerInstanceName.DataBindings.Remove(serverInstanceNameBinding);
                comboServerLogon.DataBindings.Remove(serverLogonBinding);
                numericServerCompanyCode.DataBindings.Remove(serverCompanyCodeBinding);
                comboServerAgentIp.DataBindings.Remove(serverAgentIpBinding);
                comboServerType.DataBindings.Remove(serverTypeBinding);

                posConfiguration.Server = null;
            }
        }

        #endregion

        #region Spos

        /// <summary>
        /// Mirrors checkKpos. Checking selects radioWpos, unchecks Kpos, enables the sector control
        /// and binds it to the Spos section created on demand. Unchecking resets the sector to 1,
        /// disables it, removes the binding and drops the section. Each handler only unchecks the
        /// other in its checked branch, so checking one while the other is set runs the other's
        /// else branch once, with no loop.
        /// </summary>
        private void checkSpos_CheckedChanged(Object sender, EventArgs e)
        {
            if (checkSpos.Checked)
            {
                if (!radioWpos.Checked)
                {
                    radioWpos.Checked = true;
                }

                if (checkKpos.Checked)
                {
                    checkKpos.Checked = false;
                }

                labelSposSector.Enabled = numericSposSector.Enabled = true;

                if (posConfiguration.Spos == null)
                {
                    posConfiguration.Spos = posConfigurationManager.CreateSpos();
                }

                numericSposSectorBinding = numericSposSector.DataBindings.Add("Value", posConfiguration.Spos, "DepartmentCode", false, DataSourceUpdateMode.OnPropertyChanged);
            }
            else
            {
                numericSposSector.Value = 1;

                labelSposSector.Enabled = numericSposSector.Enabled = false;

                numericSposSector.DataBindings.Remove(numericSposSectorBinding);

                posConfiguration.Spos = null;
            }
        }

        #endregion

        #region Printer

        /// <summary>
        /// Returns the detect button and model id label to their unchecked look. It runs whenever
        /// the port or model changes, so an old check result is not shown for new settings.
        /// </summary>
        private void ResetThermalPrinterCheckStatus()
        {
            buttonPrinter.BackColor = System.Drawing.SystemColors.Control;

            lbThermalPrinterID.Text = string.Empty;
            lbThermalPrinterID.Visible = false;
        }

        /// <summary>
        /// Any port change invalidates the previous detection. The device is stopped if it was
        /// started, the detect button is enabled again and the printer panel is hidden, so
        /// detection must run again. The model and tab handlers call this method for the same
        /// reset.
        /// </summary>
        private void comboPrinterPort_SelectedIndexChanged(Object sender, EventArgs e)
        {
            ResetThermalPrinterCheckStatus();

            if (fiscal != null && fiscal.Started)
            {
                fiscal.Stop();
            }

            buttonPrinter.Enabled = true;
            holderPrinter.Visible = false;
        }

        /// <summary>
        /// Unless printerBinding is set, a model that differs from the current printer's name
        /// replaces posConfiguration.Printer with a new configuration from posConfigurationManager,
        /// using fp150 when nothing is selected. All printer-specific controls are first hidden and
        /// their bindings removed. They are then shown and rebound according to the interfaces the
        /// new configuration implements. In every case the port reset runs and fiscal is replaced.
        /// </summary>
        private void comboPrinterModel_SelectedIndexChanged(Object sender, EventArgs e)
        {
            ResetThermalPrinterCheckStatus();

            // printerBinding skips the rebuild, but the port reset and device lookup at the end
            // still run.
            if (!printerBinding)
            {
                // Reselecting the model the configuration already has keeps the existing
                // configuration and its bindings. A null selection always rebuilds, using fp150.
                if (comboPrinterModel.SelectedValue == null || (string)comboPrinterModel.SelectedValue != posConfiguration.Printer.Name)
                {
                    IPrinterConfiguration device;

                    if (comboPrinterModel.SelectedValue != null)
                    {
                        device = posConfigurationManager.CreatePrinter(((PrinterModelBindableItem)comboPrinterModel.SelectedItem).Value);
                        // The name is assigned from the same selected value; SetBaudRate and the
                        // name checks below match on it.
                        device.Name = ((PrinterModelBindableItem)comboPrinterModel.SelectedItem).Value;
                    }
                    else
                    {
                        device = posConfigurationManager.CreatePrinter("fp150");
                    }

                    posConfiguration.Printer = device;

                    // Everything printer-specific is hidden first, so only the interface checks
                    // below decide what becomes visible. A configuration matching none of them
                    // shows none of these controls.
                    labelFiscalizationServicePath.Visible = textFiscalizationServicePath.Visible = false;

                    labelPrinterPort.Visible = comboPrinterPort.Visible = buttonPrinter.Visible = false;
                    labelPrinterPath.Visible = textPrinterPath.Visible = checkPrinterDisplay.Visible = false;

                    labelPrinterBaudRate.Visible = comboPrinterBaudRate.Visible = false;
                    labelProtocolType.Visible = comboProtocolType.Visible = checkTraining.Visible = labelPaperSize.Visible = comboPaperSize.Visible = btnAdditionalConfiguration.Visible = false;
                    checkTraining.Checked = false;

                    // Each stored binding is removed and its field set to null. The null checks
                    // further down rely on this, and no property is bound twice on rebinding.
                    if (printerPortBinding != null)
                    {
                        comboPrinterPort.DataBindings.Remove(printerPortBinding);
                        printerPortBinding = null;
                    }

                    if (printerPathBinding != null)
                    {
                        textPrinterPath.DataBindings.Remove(printerPathBinding);
                        printerPathBinding = null;
                    }

                    if (printerFiskalizationServiceBinding != null)
                    {
                        textFiscalizationServicePath.DataBindings.Remove(printerFiskalizationServiceBinding);
                        printerFiskalizationServiceBinding = null;
                    }

                    if (comboPrinterBaudRateBinding != null)
                    {
                        comboPrinterBaudRate.DataBindings.Remove(comboPrinterBaudRateBinding);
                        comboPrinterBaudRateBinding = null;
                    }

                    if (comboProtocolTypeBinding != null)
                    {
                        comboProtocolType.DataBindings.Remove(comboProtocolTypeBinding);
                        comboProtocolTypeBinding = null;
                    }

                    if (comboPaperSizeBinding != null)
                    {
                        comboPaperSize.DataBindings.Remove(comboPaperSizeBinding);
                        comboPaperSizeBinding = null;
                    }

                    if (device is IFiscalPrinterConfiguration)
                    {
                        // Port controls are shown for fiscal configurations unless the model combo
                        // is at index 9. The port binding is added either way.
                        labelPrinterPort.Visible = comboPrinterPort.Visible = buttonPrinter.Visible = comboPrinterModel.SelectedIndex != 9;
                        printerPortBinding = BindComboBox(comboPrinterPort, PortBindableItem.List(), device, "Port");
                    }

                    // Thermal configurations bind the path text. The fiscalization service path
                    // appears only when printerOnLineFiscalize.Validated accepts the device, and
                    // it binds to posConfiguration.Printer, which is the device assigned above.
                    if (device is IThermalPrinterConfiguration)
                    {
                        labelPrinterPath.Visible = textPrinterPath.Visible = buttonPrinter.Visible = checkPrinterDisplay.Visible = true;
                        printerPathBinding = textPrinterPath.DataBindings.Add("Text", device, "Path");

                        if (printerOnLineFiscalize.Validated(device))
                        {
                            labelFiscalizationServicePath.Visible = textFiscalizationServicePath.Visible = true;
                            printerFiskalizationServiceBinding = textFiscalizationServicePath.DataBindings.Add("Text", posConfiguration.Printer, "FiskalizationService");
                        }
                    }

                    // Serial thermal configurations reuse a port binding if the fiscal branch
                    // already made one, and they always show the fiscalization service path.
                    // Protocol type, training mode and paper size each appear only when their
                    // printerOnLineFiscalize check accepts the device.
                    if (device is IThermalPrinterSerialConfiguration)
                    {
                        labelPrinterPort.Visible = comboPrinterPort.Visible = buttonPrinter.Visible = btnAdditionalConfiguration.Visible = true;

                        if (printerPortBinding == null)
                        {
                            printerPortBinding = BindComboBox(comboPrinterPort, PortBindableItem.List(), device, "Port");
                        }

                        buttonPrinter.Visible = checkPrinterDisplay.Visible = true;

                        labelFiscalizationServicePath.Visible = textFiscalizationServicePath.Visible = true;
                        printerFiskalizationServiceBinding = textFiscalizationServicePath.DataBindings.Add("Text", posConfiguration.Printer, "FiskalizationService");

                        if (printerOnLineFiscalize.ValidatedFiscalizationType(device))
                        {
                            labelProtocolType.Visible = comboProtocolType.Visible = true;
                            comboProtocolTypeBinding = BindComboBox(comboProtocolType, ProtocolTypeBindableItem.List(), device, "ProtocolType");
                        }

                        if (printerOnLineFiscalize.ValidatedTrainingMode(device))
                        {
                            checkTraining.Visible = true;
                        }

                        if (printerOnLineFiscalize.ValidatedPaperSize(device))
                        {
                            labelPaperSize.Visible = comboPaperSize.Visible = true;
                            comboPaperSizeBinding = BindComboBox(comboPaperSize, ThermalPrinterPaperWidthBindableItem.List(), device, "PaperWidth");
                        }
                    }

                    // fp600 and the srbFiscalization name are the two models whose baud rate is
                    // picked in the combo, which matches the two cases in SetBaudRate that read
                    // comboPrinterBaudRate.
                    if (device.Name.ToLower() == "fp600")
                    {
                        labelPrinterBaudRate.Visible = comboPrinterBaudRate.Visible = true;
                        comboPrinterBaudRateBinding = BindComboBox(comboPrinterBaudRate, FiscalBaudRatetBindableItem.List("fp600"), device, "BaudRate");
                    }

                    if (device.Name.ToLower() == PrinterDistinctionOnLineFiscalize.srbFiscalization.ToLower())
                    {
                        labelPrinterBaudRate.Visible = comboPrinterBaudRate.Visible = true;
                        comboPrinterBaudRateBinding = BindComboBox(comboPrinterBaudRate, FiscalBaudRatetBindableItem.List(PrinterDistinctionOnLineFiscalize.srbFiscalization), device, "BaudRate");
                    }

                    // The display port controls follow the display checkbox, but only while that
                    // checkbox is visible for the new configuration.
                    labelDisplayPort.Visible = comboDisplayPort.Visible = checkPrinterDisplay.Checked && checkPrinterDisplay.Visible;
                }
            }

            // Runs the port reset for every model change, so any started device is stopped before
            // fiscal is replaced below.
            comboPrinterPort_SelectedIndexChanged(sender, e);

            if (posConfiguration.Printer is IFiscalPrinterConfiguration)
            {
                // Fiscal configurations get a device looked up by the selected model value; any
                // other configuration gets one built by ThermalPrinterFactory from the whole
                // posConfiguration.
                fiscal = Fiscals.Get((string)comboPrinterModel.SelectedValue);
            }
            else
            {
                fiscal = new Devices.ThermalPrinter.ThermalPrinterFactory().Create(posConfiguration);
            }
        }
        #endregion Printer
        #region Wpos

        private void radioWpos_CheckedChanged(Object sender, EventArgs e)
        {
        }

        #endregion

        #region WposModel1

        /// <summary>
        /// Choosing WposModel1 unchecks Spos and Kpos, which both go with radioWpos. It then
        /// enables the point, sector and coupons controls and binds them to the Wpos section, which
        /// is created on demand. Leaving it clears the point text, resets the sector to 1 and
        /// unticks coupons while the controls are still bound, then removes the three bindings and
        /// drops the section.
        /// </summary>
        private void radioWposModel1_CheckedChanged(Object sender, EventArgs e)
        {
            if (radioWposModel1.Checked)
            {
                if (checkSpos.Checked)
                {
                    checkSpos.Checked = false;
                }

                if (checkKpos.Checked)
                {
                    checkKpos.Checked = false;
                }

                labelWposModel1Point.Enabled = textWposModel1Point.Enabled = buttonWposModel1Point.Enabled = labelWposModel1Sector.Enabled = numericWposModel1Sector.Enabled = cbWposAllowCoupons.Enabled = true;

                if (posConfiguration.Wpos == null)
                {
                    posConfiguration.Wpos = posConfigurationManager.CreateWpos();
                }

                textWposModel1PointBinding = textWposModel1Point.DataBindings.Add("Text", posConfiguration.Wpos, "Hostname");
                numericWposModel1SectorBinding = numericWposModel1Sector.DataBindings.Add("Value", posConfiguration.Wpos, "DepartmentCode", false, DataSourceUpdateMode.OnPropertyChanged);
                cbWposAllowCouponsBinding = cbWposAllowCoupons.DataBindings.Add("Checked", posConfiguration.Wpos, "AllowCoupons", false, DataSourceUpdateMode.OnPropertyChanged);
            }
            else
            {
                textWposModel1Point.Text = string.Empty;
                numericWposModel1Sector.Value = 1;

                labelWposModel1Point.Enabled = textWposModel1Point.Enabled = buttonWposModel1Point.Enabled = labelWposModel1Sector.Enabled = numericWposModel1Sector.Enabled = cbWposAllowCoupons.Enabled = false;

                cbWposAllowCoupons.Checked = false;

                textWposModel1Point.DataBindings.Remove(textWposModel1PointBinding);
                numericWposModel1Sector.DataBindings.Remove(numericWposModel1SectorBinding);
                cbWposAllowCoupons.DataBindings.Remove(cbWposAllowCouponsBinding);

                posConfiguration.Wpos = null;
            }
        }

        #endregion

        #region Master

        /// <summary>
        /// Switching tabs applies the port reset, so a started printer device is stopped and
        /// detection must be repeated.
        /// </summary>
        private void tabMaster_SelectedIndexChanged(Object sender, EventArgs e)
        {
            comboPrinterPort_SelectedIndexChanged(sender, e);
        }

        #endregion

        #region Server

        /// <summary>
        /// Enables the server check button only for a non-blank instance name; whitespace alone
        /// counts as blank.
        /// </summary>
        private void textServerPoint_TextChanged(Object sender, EventArgs e)
        {
            buttonServerInstanceName.Enabled = textServerInstanceName.Text.Trim().Length > 0;
        }

        #endregion

        #region WposModel1

        /// <summary>
        /// The text box must also be enabled, so a disabled point field keeps the button off
        /// whatever its text.
        /// </summary>
        private void textWposModel1Point_TextChanged(Object sender, EventArgs e)
        {
            buttonWposModel1Point.Enabled = textWposModel1Point.Enabled && textWposModel1Point.Text.Trim().Length > 0;
        }

        #endregion

        #region Wpos

        /// <summary>
        /// While the track bar is scrolled or pressed, the label shows the current discount value.
        /// Releasing the mouse puts the caption text back.
        /// </summary>
        private void trackKposOff_Scroll(Object sender, EventArgs e)
        {
            labelKposOff.Text = trackKposOff.Value.ToString();
        }

        private void trackKposOff_MouseDown(Object sender, MouseEventArgs e)
        {
            labelKposOff.Text = trackKposOff.Value.ToString();
        }

        private void trackKposOff_MouseUp(Object sender, MouseEventArgs e)
        {
            labelKposOff.Text = "Max Rabat:";
        }

        #endregion
    }
}
