/*
 * Form for booking a deposit amount against one of a sector's deposit entries, keeping the fiscal
 * device and the host in step. A caller first runs Start or StartOnDemand, which reads the current
 * deposit status into the list header and fills the list. The keypad and paid controls then
 * collect an amount, and Enter in the paid control books it on the device first, then saves it on
 * the host, reversing the device booking if the host save fails. Keyboard overrides forward
 * digits, arrows and Enter to the child controls.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms {
    /// <summary>Unos depozita.
    /// </summary>
    internal class Deposits : Base {
        private readonly IFiscal fiscal;
        private readonly Host host;
        /// <summary>
        /// User id passed with every host.SetDeposit call.
        /// </summary>
        private readonly int user;

        /// <summary>
        /// Holds the status read when the form starts; its Status caps withdrawals and is the
        /// amount booked back in a correction. Amount bookings use a fresh Deposit object instead
        /// of this one.
        /// </summary>
        private readonly Albeno.Pos.Devices.Deposit deposit = new Albeno.Pos.Devices.Deposit();
        /// <summary>
        /// Set only by StartOnDemand; after Start it keeps the enum's default, which then decides
        /// the zero-amount check and the correction branch.
        /// </summary>
        private DepositOnLineType depositOnLineType;

        private Panel panelEnd;
        private Panel panelDigits;
        private Panel panelList;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Deposits depositsList;
        private Digits digitsDeposits;
        private Paid paidDeposits;
        private Container components = null;

        /// <summary>
        /// The deposit list is viewable only if the right is both present and true. Without touch
        /// input the end button and keypad are hidden and the keypad panel shrinks to a 40-pixel
        /// strip.
        /// </summary>
        public Deposits(Host host, IFiscal fiscal, int user) {
            this.InitializeComponent();
            this.fiscal = fiscal;
            this.host = host;
            this.user = user;
            this.depositsList.View = this.host.User.Rights.Contains(Rights.RightViewDeposit)
                && (bool) this.host.User.Rights[Rights.RightViewDeposit];
            this.digitsDeposits.Owner = this.paidDeposits;
            if (!Deposits.Touch) {
                this.buttonEnd.Visible = this.digitsDeposits.Visible = false;
                this.panelDigits.Height = 40;
            }
        }

        /// <summary>
        /// A zero-amount device call reads the status; only on success is it shown as the header
        /// and are the sector's deposits listed. On failure the list is left unset and the errors
        /// go back to the caller.
        /// </summary>
        public Errors Start() {
            Errors result = fiscal.Deposit(deposit, 0);
            if (result == null) {
                depositsList.Header = deposit.Status;
                depositsList.List = host.User.Point.Sector.Deposits;
            }
            return result;
        }

        /// <summary>
        /// Unlike Start, the errors are not returned, and the list comes from a utility chosen by
        /// whether this is a withdrawal.
        /// </summary>
        public void StartOnDemand(DepositOnLineType depositType) {
            Errors result;
            if ((depositType == DepositOnLineType.DepositOut) &&
                (host.User.Point.Sector.EDepositOnEndSession != null)) {

                // Withdrawal status comes from the host's cash figures, not from the device.
                IDepositOutOnLineStatus status = new DepositOutOnLineStatus(host);
                CheckStatusCash csc = new CheckStatusCash();
                result = host.GetCashInRegister(csc);
                if (csc.DaLiDepozitGift) {
                    deposit.Status = csc.StanjeKase_Minus_DepozitGift;
                } else {
                    // Unless the initial deposit may be withdrawn, it is taken out of the cash:
                    // cash 500 with deposit 200 gives a status of 300.
                    if (!status.AllowInitialDepositWithDraw()) {
                        csc.StanjeKase = csc.StanjeKase - csc.StanjeDepozit;
                    }
                    deposit.Status = csc.StanjeKase;
                }
            } else {
                result = fiscal.Deposit(deposit, 0);
            }
            bool isDepositOut = depositType == DepositOnLineType.DepositOut;
            this.depositOnLineType = depositType;
            if (result == null) {
                depositsList.Header = deposit.Status;
                IDepositOnLineUtility depositUtility =
                    (new DepositOnLineUtilityFactory()).Create(host, isDepositOut);
                depositsList.List = depositUtility.PopulateDeposits();
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.panelEnd = new System.Windows.Forms.Panel();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.panelDigits = new System.Windows.Forms.Panel();
            this.digitsDeposits = new Albeno.Pos.UI.Controls.Digits();
            this.panelList = new System.Windows.Forms.Panel();
            this.depositsList = new Albeno.Pos.UI.Controls.Deposits();
            this.paidDeposits = new Albeno.Pos.UI.Controls.Paid();
            this.panelEnd.SuspendLayout();
            this.panelDigits.SuspendLayout();
            this.panelList.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelEnd
            // 
            this.panelEnd.Controls.Add(this.buttonEnd);
            this.panelEnd.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelEnd.Location = new System.Drawing.Point(0, 0);
            this.panelEnd.Name = "panelEnd";
            this.panelEnd.Size = new System.Drawing.Size(800, 40);
            this.panelEnd.TabIndex = 0;
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.buttonEnd.Location = new System.Drawing.Point(350, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new System.Drawing.Size(100, 40);
            this.buttonEnd.TabIndex = 9;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // panelDigits
            // 
            this.panelDigits.Controls.Add(this.digitsDeposits);
            this.panelDigits.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelDigits.Location = new System.Drawing.Point(0, 360);
            this.panelDigits.Name = "panelDigits";
            this.panelDigits.Size = new System.Drawing.Size(800, 240);
            this.panelDigits.TabIndex = 1;
            // 
            // digitsDeposits
            // 
            this.digitsDeposits.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.digitsDeposits.Location = new System.Drawing.Point(280, 0);
            this.digitsDeposits.Name = "digitsDeposits";
            this.digitsDeposits.Size = new System.Drawing.Size(240, 240);
            this.digitsDeposits.TabIndex = 11;
            // 
            // panelList
            // 
            this.panelList.Controls.Add(this.depositsList);
            this.panelList.Controls.Add(this.paidDeposits);
            this.panelList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelList.Location = new System.Drawing.Point(0, 40);
            this.panelList.Name = "panelList";
            this.panelList.Size = new System.Drawing.Size(800, 320);
            this.panelList.TabIndex = 2;
            // 
            // depositsList
            // 
            this.depositsList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.depositsList.Header = 0;
            this.depositsList.Location = new System.Drawing.Point(200, 4);
            this.depositsList.Name = "depositsList";
            this.depositsList.Size = new System.Drawing.Size(400, 267);
            this.depositsList.TabIndex = 4;
            this.depositsList.CurrentChanged += new System.EventHandler(this.depositsList_CurrentChanged);
            // 
            // paidDeposits
            // 
            this.paidDeposits.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.paidDeposits.Location = new System.Drawing.Point(200, 270);
            this.paidDeposits.Name = "paidDeposits";
            this.paidDeposits.Size = new System.Drawing.Size(400, 47);
            this.paidDeposits.TabIndex = 3;
            this.paidDeposits.EditsEnter += new System.EventHandler(this.paidDeposits_EditsEnter);
            // 
            // Deposits
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.panelList);
            this.Controls.Add(this.panelDigits);
            this.Controls.Add(this.panelEnd);
            this.Name = "Deposits";
            this.panelEnd.ResumeLayout(false);
            this.panelDigits.ResumeLayout(false);
            this.panelList.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region IView Members
        private void buttonEnd_Clicked(object sender, EventArgs e) {
            this.Close();
        }
        #endregion

        #region Events

        #region Custom Events
        private void depositsList_CurrentChanged(object sender, EventArgs e) {
            this.digitsDeposits.OnReset();
        }

        private void paidDeposits_EditsEnter(object sender, EventArgs e) {
            // Nothing happens while no entry is selected.
            Albeno.Pos.Hosts.Deposit deposit = this.depositsList.Deposit;
            if (deposit != null) {
                decimal amount = this.paidDeposits.Total;
                // A Back entry withdraws, so its amount is negated and may not exceed the status:
                // with status 300, a total of 100 books -100, while 400 is refused with a message.
                if (!deposit.Back || amount <= this.deposit.Status) {
                    amount = deposit.Back ? -amount : amount;
                    // A zero amount is allowed only for a DepositOut session.
                    if ((amount == 0) && (this.depositOnLineType != DepositOnLineType.DepositOut)) {
                        Message.Show(this, Albeno.Pos.UI.Strings.List[2], string.Empty, "IZNOS DEPOZITA NE MOŽE BITI NULA");
                        return;
                    }
                    Albeno.Pos.Devices.Deposit deposit2 = new Albeno.Pos.Devices.Deposit();
                    // The device is booked first; the host save runs only if the device accepted
                    // the amount.
                    Errors result = fiscal.Deposit(deposit2, amount);
                    if (result == null) {
                        // In a correction, the full status is first booked on the server, negated,
                        // against the first Back entry of the sector. If that save succeeds, -Status
                        // is booked on the device and the outcome is shown. Processing then goes
                        // on to save the keyed amount either way.
                        if (this.depositOnLineType == DepositOnLineType.DepositInCorrection) {
                            // With no Back entry in the sector, result stays null from the device
                            // call, so the device booking below still runs.
                            foreach (Albeno.Pos.Hosts.Deposit dep in this.host.User.Point.Sector.Deposits) {
                                if (dep.Back) {
                                    result = this.host.SetDeposit(dep.Id, -this.deposit.Status, this.user);
                                    break;
                                }
                            }
                            if (result == null) {
                                result = fiscal.Deposit(deposit2, -this.deposit.Status);
                                Message.Show(this, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[83], Albeno.Pos.UI.Strings.List[result == null ? 113 : 114]);
                            }
                        }
                        // A successful host save closes the form.
                        result = this.host.SetDeposit(deposit.Id, amount, this.user);
                        if (result == null) {
                            this.Close();
                        } else {
                            // The host save failed, so the opposite amount is booked on the device
                            // to undo it, e.g. +100 after -100; the message reports whether that
                            // undo worked, and the form stays open.
                            result = fiscal.Deposit(deposit2, -amount);
                            Message.Show(this, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[83], Albeno.Pos.UI.Strings.List[result == null ? 113 : 114]);
                        }
                    } else {
                        Message.Show(this, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[32], result.Message);
                    }
                } else {
                    Message.Show(this, Albeno.Pos.UI.Strings.List[2], Albeno.Pos.UI.Strings.List[72], Albeno.Pos.UI.Strings.List[112]);
                }
            }
        }
        #endregion

        #region Overriden Events
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each key override forwards to the child control and returns true.
        /// </summary>
        protected override bool OnArrow(Keys keys) {
            this.depositsList.OnArrow(keys);
            return true;
        }

        protected override bool OnDecimal() {
            this.digitsDeposits.OnDecimal();
            return true;
        }

        protected override bool OnDelete() {
            this.digitsDeposits.OnDelete();
            return true;
        }

        protected override bool OnDigit(char digit) {
            this.digitsDeposits.OnDigit(digit);
            return true;
        }

        protected override bool OnEnter() {
            this.digitsDeposits.OnEnter();
            return true;
        }

        protected override bool OnEscape() {
            // Escape closes the form only while the end button is enabled.
            if (this.buttonEnd.Enabled) {
                this.buttonEnd_Clicked(null, null);
            }
            return true;
        }

        /// <summary>
        /// Multiply, operator and Tab keys return true without any action.
        /// </summary>
        protected override bool OnMultiply() {
            return true;
        }

        protected override bool OnOperator(Keys keys) {
            return true;
        }

        protected override bool OnTab() {
            return true;
        }
        #endregion
        #endregion
    }
}
