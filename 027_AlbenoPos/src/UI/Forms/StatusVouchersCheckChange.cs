/*
 * Collects a voucher barcode from keypad digits or a reader scan and, on Enter, looks up its
 * status and may activate it. Digits go into a buffer, and the whatSearch control mirrors them.
 * OnEnter takes the buffer and calls LoyaltyCardHelper.GetSetVoucherInfo. A failed lookup or a
 * status of Deaktivirana, Iskoristena, NepoznatBarkod or Aktivna shows a message and stops.
 * NijeAktivirana asks for confirmation through Permit, then calls GetSetVoucherInfo again
 * requesting Aktivna and shows the result in lbStatus.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Discounts;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{

	internal class StatusVouchersCheckChange : Albeno.Pos.UI.Forms.Base, IModifierAcceptorExtension, IShowMessgeUI, IShowChoiceUI
	{
		public StatusVouchersCheckChange(Host host, int user)
		{
			// The buffer is created before anything else, and lbStatus starts in the Nevidljiva
			// state until a voucher has been processed.
			buffer = new System.Text.StringBuilder();
			InitializeComponent();
			statusFrame.Text = string.Format(Strings.List[789]);
			statusFrame.BackColor = Colors.Orange;
			lbStatus.StatusLabele = LabelAlert.Status.Nevidljiva;
			this.host = host;
			_user = user;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.buttonOk = new Albeno.Pos.UI.Controls.Button();
			this.header = new Albeno.Pos.UI.Controls.Header();
			this.whatSearch = new Albeno.Pos.UI.Controls.What();
			this.statusFrame = new Albeno.Pos.UI.Forms.LabelAlert();
			this.lbStatus = new Albeno.Pos.UI.Forms.LabelAlert();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOk.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (255)))), ((int) (((byte) (255)))));
			this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(((int) (((byte) (138)))), ((int) (((byte) (136)))), ((int) (((byte) (130)))));
			this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (238)));
			this.buttonOk.Location = new System.Drawing.Point(700, 0);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.PressedColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (198)))), ((int) (((byte) (107)))));
			this.buttonOk.Ptr = 631;
			this.buttonOk.Size = new System.Drawing.Size(100, 40);
			this.buttonOk.TabIndex = 0;
			this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
			// 
			// header
			// 
			this.header.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.header.Location = new System.Drawing.Point(0, 0);
			this.header.Name = "header";
			this.header.Ptr = 836;
			this.header.Size = new System.Drawing.Size(800, 40);
			this.header.TabIndex = 2;
			// 
			// whatSearch
			// 
			this.whatSearch.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.whatSearch.Location = new System.Drawing.Point(0, 257);
			this.whatSearch.Name = "whatSearch";
			this.whatSearch.Size = new System.Drawing.Size(800, 40);
			this.whatSearch.TabIndex = 10;
            // 
            // statusFrame
            // 
            this.statusFrame.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusFrame.BackColor = System.Drawing.Color.White;
            this.statusFrame.BojaBackDefault = System.Drawing.SystemColors.Control;
            this.statusFrame.BojaFadeIn = System.Drawing.Color.Black;
            this.statusFrame.BojaFadeOut = System.Drawing.Color.Black;
            this.statusFrame.BojaStatic = System.Drawing.Color.Black;
            this.statusFrame.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.statusFrame.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.statusFrame.Location = new System.Drawing.Point(2, 210);
            this.statusFrame.Name = "statusFrame";
            this.statusFrame.Size = new System.Drawing.Size(796, 43);
            this.statusFrame.TabIndex = 14;
            this.statusFrame.Text = "...";
            this.statusFrame.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbStatus
            // 
            this.lbStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbStatus.BackColor = System.Drawing.Color.White;
            this.lbStatus.BojaBackDefault = System.Drawing.SystemColors.Control;
            this.lbStatus.BojaFadeIn = System.Drawing.Color.Black;
            this.lbStatus.BojaFadeOut = System.Drawing.Color.Black;
            this.lbStatus.BojaStatic = System.Drawing.Color.Black;
            this.lbStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbStatus.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.lbStatus.Location = new System.Drawing.Point(12, 52);
            this.lbStatus.Name = "lbStatus";
            this.lbStatus.Size = new System.Drawing.Size(776, 43);
            this.lbStatus.TabIndex = 15;
            this.lbStatus.Text = "...";
            this.lbStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // StatusVouchersCheckChange
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 19);
            this.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (184)))), ((int) (((byte) (181)))), ((int) (((byte) (169)))));
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.lbStatus);
            this.Controls.Add(this.statusFrame);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.header);
            this.Controls.Add(this.whatSearch);
            this.Font = new System.Drawing.Font("Tahoma", 11.25F);
            this.Name = "StatusVouchersCheckChange";
            this.ResumeLayout(false);

        }

        private void buttonOk_Clicked(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		public void ReadBuffer(object sender, Devices.ReaderEventArgs e)
		{
			// Reader events can arrive on another thread, so Invoke re-enters ReadBuffer on the UI
			// thread, and the return stops this call from also processing the scan.
			if (InvokeRequired)
			{
				Invoke(new Devices.Reader.ReaderEventHandler(ReadBuffer), new object[] { sender, e });
				return;
			}
			
			// Each scanned character is fed through OnDigit as if typed, then OnEnter runs once,
			// so a scan of "123" makes three OnDigit calls followed by one lookup.
			if (active)
			{
				
				string readerBuffer = e.Buffer;
				
				for (int i = 0; i < readerBuffer.Length; i++)
				{
					char digit = readerBuffer[i];				
					OnDigit(digit);
				}
				OnEnter();
			}
			// ReaderReceived is raised after processing, whether or not active is set.
			OnReaderReceived(e);
		}

		private event Devices.Reader.ReaderEventHandler ReaderReceived;

		private void OnReaderReceived(Devices.ReaderEventArgs e)
		{
			if (ReaderReceived != null) ReaderReceived(this, e);
		}

		protected override bool OnEscape()
		{
			DialogResult = DialogResult.Cancel;
			Close();
			return true;
		}

		protected override bool OnDelete()
		{
			// Delete clears the whole entry rather than the last digit, and still reports the key
			// as handled when the buffer is empty.
			if (buffer.Length > 0)
			{
				buffer.Clear();
				whatSearch.OnDelete();
			}
			
			return true;
		}
		
		protected override bool OnEnter()
		{
            // The previous result is hidden before each new attempt.
            lbStatus.StatusLabele = LabelAlert.Status.Nevidljiva;
			
			// Enter with an empty buffer does nothing and returns true.
			if (buffer.Length > 0)
			{
				string barCode = buffer.ToString();
				// The buffer and display are cleared before the lookup, so a rejected or throwing
				// lookup still leaves the field empty for the next scan.
				buffer.Clear();
				whatSearch.OnDelete();

				
				try
				{

		            // This first call passes only the barcode and returns the voucher's current
		            // status.
		            LoyaltyCardHelperUtil.VoucherStatusInfo voucherStatusInfo = LoyaltyCardHelperUtil.LoyaltyCardHelper.GetSetVoucherInfo(barCode);
		            if (voucherStatusInfo.IsOK == false)
		            {
		                Message.Show(this, Strings.List[1], Strings.List[837],
		                             voucherStatusInfo.ErrorMessage + Environment.NewLine + barCode);
		                return false;
		            }

		            // Statuses are checked in turn, and each one that blocks activation shows its
		            // own text plus the barcode and returns false; a voucher that is already
		            // Aktivna is refused the same way.
		            if (voucherStatusInfo.VoucherStatus == LoyaltyCardHelperUtil.VoucherStatusType.Deaktivirana)
		            {
		                Message.Show(this, Strings.List[1], Strings.List[837],
		                             Strings.List[783] + Environment.NewLine + barCode);
		                return false;
		            }

		            if (voucherStatusInfo.VoucherStatus == LoyaltyCardHelperUtil.VoucherStatusType.Iskoristena)
		            {
		                Message.Show(this, Strings.List[1], Strings.List[837],
		                             Strings.List[784] + Environment.NewLine + barCode);
		                return false;
		            }

		            if (voucherStatusInfo.VoucherStatus == LoyaltyCardHelperUtil.VoucherStatusType.NepoznatBarkod)
		            {
		                Message.Show(this, Strings.List[1], Strings.List[837],
		                             Strings.List[785] + Environment.NewLine + barCode);
		                return false;
		            }
		            if (voucherStatusInfo.VoucherStatus == LoyaltyCardHelperUtil.VoucherStatusType.Aktivna)
		            {
		                Message.Show(this, Strings.List[1], Strings.List[837],
		                             Strings.List[839] + Environment.NewLine + barCode);
		                return false;
		            }


		            // Only NijeAktivirana goes on to activation; a status not tested here falls
		            // through to return true with no message.
		            if (voucherStatusInfo.VoucherStatus == LoyaltyCardHelperUtil.VoucherStatusType.NijeAktivirana)
		            {

		                // The prompt joins the date prefix, DatumPromene formatted as
		                // day.month.year hour:minute, a line break and the question text.
		                Permit permit = new Permit(dateissue + voucherStatusInfo.DatumPromene.ToString("dd.MM.yyyy HH:mm") + Environment.NewLine + query,
		                                           statusUsed + Environment.NewLine + barCode, true);
		                permit.StartPosition = FormStartPosition.CenterScreen;
		                permit.ShowDialog(this);
		                permit.BringToFront();
		                ThreeStateResultType retVal = permit.Result;
		                // Only Cancel stops; any other Permit result proceeds with activation.
		                if (retVal == ThreeStateResultType.Cancel)
		                {
		                    return false;
		                }

		                var okVoucherActivated = true;
		                // The second call requests Aktivna with the sector Ptr, POS number and the
		                // user negated, so user 12 is passed as -12.
		                voucherStatusInfo = LoyaltyCardHelperUtil.LoyaltyCardHelper.GetSetVoucherInfo(barCode,
		                                                                                              LoyaltyCardHelperUtil.VoucherStatusType.Aktivna,
		                                                                                              null,
		                                                                                              (int)host.User.Point.Sector.Ptr,
		                                                                                              host.PosNumber,
		                                                                                              -1*_user,
		                                                                                              null,
		                                                                                              true);
		                if (voucherStatusInfo.IsOK == false)
		                {
		                    okVoucherActivated = false;
		                }
		                // The label is shown whether or not activation succeeded: GreenReal with
		                // msgIssuedOK on success, GreenLight with msgIssuedNOK on failure, each
		                // followed by the barcode.
		                lbStatus.StatusLabele = LabelAlert.Status.Aktivna;
                        lbStatus.BojaFadeIn = okVoucherActivated ? Colors.GreenReal : Colors.GreenLight;
		                lbStatus.BojaFadeOut = System.Drawing.Color.FromArgb(255, 255, 255);
                        lbStatus.Text = (okVoucherActivated ? msgIssuedOK : msgIssuedNOK) + barCode;

		            }
				}
				catch (SilentAcceptorException)
				{
					
				
				} 
				catch (AcceptorException ex)
				{
					// A SilentAcceptorException is swallowed without feedback, while an
					// AcceptorException shows the text that Errors gives for its ErrorPtr.
					Message.Show(this, Strings.List[0], Strings.List[439], new Errors(ex.ErrorPtr).Message);
				}
				
			}
			return true;
		}
		
		protected override bool OnOperator(System.Windows.Forms.Keys keys)
		{
			// Operator keys are reported as handled but have no effect.
			return true;
		}
		protected override bool OnDigit(char digit)
		{
			// The buffer and whatSearch are always changed together, and OnDelete and OnEnter
			// clear both, so the display matches what a lookup will use.
			buffer.Append(digit);
			whatSearch.OnDigit(digit);
			return true;
		}

        protected override bool OnYes()
        {
            DialogResult = DialogResult.OK;
            Close();
            return true;
        }

        protected override bool OnNo()
        {
            DialogResult = DialogResult.Cancel;
            Close();
            return true;
        }

        public string Extend(string identifier, bool explicitChoice, System.Collections.Generic.IList<ReceiptRecord> records)
        {
            // Returns an empty string for any input.
            return string.Empty;
        }

        public bool AskForChoice(string message, string footer)
        {
        return Permit.Show(this, message, footer);
        }

        public void ShowMessage(string header, string message, string footer)
        {
        Message.Show(this, header,message,footer);
        }
        
        private readonly System.Text.StringBuilder buffer; 
		private Hosts.Host host;
		private int _user;
		private LabelAlert lbStatus;
        private LabelAlert statusFrame;
		private System.ComponentModel.IContainer components;
		private Albeno.Pos.UI.Controls.Button buttonOk;
		private Albeno.Pos.UI.Controls.Header header;
		private Albeno.Pos.UI.Controls.What whatSearch;
        /// <summary>
        /// These texts are read from Strings.List once per form instance, with ": " appended to the
        /// prefixes.
        /// </summary>
        private string dateissue = string.Concat(Strings.List[840], ": ");
        private string query = Strings.List[841];
        private string statusUsed = Strings.List[842];
        private string msgIssuedOK = string.Concat(Strings.List[843], ": ");
        private string msgIssuedNOK = string.Concat(Strings.List[844], ": ");

        private bool active = true;

    }
}
