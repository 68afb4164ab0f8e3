/*
 * Collects a numeric code from typed keys, an on-screen keypad or a reader device, and returns it
 * through BUFFER and DialogResult. Keys and reader characters go through OnDigit to digitsMaster,
 * which is linked to whatSearch. Enter with a non-empty buffer confirms with OK. Every way of
 * closing passes CheckOnClose, which, depending on the check type the constructor chose, may ask
 * for a Permit confirmation and keep the form open. Reader handlers may be called off the UI
 * thread and re-invoke themselves on it.
 */
namespace Albeno.Pos.UI.Forms
{
	using Albeno.Pos;
	using Albeno.Pos.UI.Controls;
	using Albeno.Pos.UI.Graphics;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	internal class ManualCodeNumeric : Base
	{
		Albeno.Pos.UI.Controls.Button buttonOk;
		Albeno.Pos.UI.Controls.Button buttonDelete;
        Albeno.Pos.UI.Controls.Header header;
        Albeno.Pos.UI.Controls.What whatSearch;
        Albeno.Pos.UI.Controls.Digits digitsMaster;
        /// <summary>
        /// Question text for the Permit confirmation in CheckOnClose; the message constructor
        /// replaces it.
        /// </summary>
        private string message = "ODUSTAJETE OD UPISA BODOVA.";
        /// <summary>
        /// When false, reader characters are not typed into the form, but ReaderReceived is still
        /// raised.
        /// </summary>
        private bool active = true;		
        /// <summary>
        /// Set once by the constructors; decides whether CheckOnClose can ask for confirmation.
        /// </summary>
        private ManualCodeNumericCheckType checkType;
		#region Components

		private System.ComponentModel.IContainer components;		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.buttonOk = new Albeno.Pos.UI.Controls.Button();
			this.buttonDelete = new Albeno.Pos.UI.Controls.Button();
			this.header = new Albeno.Pos.UI.Controls.Header();
			this.whatSearch = new Albeno.Pos.UI.Controls.What();
			this.digitsMaster = new Albeno.Pos.UI.Controls.Digits();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOk.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
			this.buttonOk.ButtonKeysArgs = System.Windows.Forms.Keys.None;
			this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonOk.Location = new System.Drawing.Point(700, 0);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
			this.buttonOk.Ptr = 39;
			this.buttonOk.Size = new System.Drawing.Size(100, 40);
			this.buttonOk.TabIndex = 0;
			this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
			// 
			// buttonDelete
			// 
			this.buttonDelete.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.buttonDelete.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
			this.buttonDelete.ButtonKeysArgs = System.Windows.Forms.Keys.None;
			this.buttonDelete.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonDelete.Location = new System.Drawing.Point(0, 0);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
			this.buttonDelete.Ptr = 37;
			this.buttonDelete.Size = new System.Drawing.Size(100, 40);
			this.buttonDelete.TabIndex = 1;
			this.buttonDelete.Clicked += new System.EventHandler(this.buttonDelete_Clicked);
			// 
			// header
			// 
			this.header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.header.Location = new System.Drawing.Point(0, 0);
			this.header.Name = "header";
            this.header.Ptr = 918;
			this.header.Size = new System.Drawing.Size(800, 40);
			this.header.TabIndex = 2;
			// 
			// whatSearch
			// 
			this.whatSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left)));
			this.whatSearch.Location = new System.Drawing.Point(0, 40);
			this.whatSearch.Name = "whatSearch";
			this.whatSearch.Size = new System.Drawing.Size(800, 40);
			this.whatSearch.TabIndex = 10;
			this.whatSearch.EditsEnter += new System.EventHandler(this.whatSearch_EditsEnter);
			// 
			// digitsMaster
			// 
			this.digitsMaster.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.digitsMaster.Location = new System.Drawing.Point(280, 361);
			this.digitsMaster.Name = "digitsMaster";
			this.digitsMaster.Size = new System.Drawing.Size(240, 240);
			this.digitsMaster.TabIndex = 14;
			// 
			// ManualCodeNumeric
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.digitsMaster);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.header);
			this.Controls.Add(this.whatSearch);
			this.Name = "ManualCodeNumeric";
			this.ResumeLayout(false);

		}
        #endregion

        #region Event Buttons

		/// <summary>
		/// Removes a character through OnDelete and then tries to close, without setting
		/// DialogResult.
		/// </summary>
		private void buttonDelete_Clicked(object sender, System.EventArgs e)
		{
			this.OnDelete();
			if (!this.CheckOnClose(false))
				return;
			this.Close();
		}

		private void buttonOk_Clicked(object sender, System.EventArgs e)
		{
			if (!this.CheckOnClose(false))
				return;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}


		#endregion

        #region ManualCodeNumeric Ctor
        public ManualCodeNumeric(ManualCodeNumericCheckType checkType)
        {
            this.checkType = checkType;
            this.InitializeComponent();
            // Links the keypad to whatSearch, whose Buffer is what BUFFER and the close checks
            // read.
            this.digitsMaster.Owner = this.whatSearch;
        }

        /// <summary>
        /// Dialog check type: closing with an empty buffer, or by Escape, asks the given message
        /// first.
        /// </summary>
        public ManualCodeNumeric(string message, ManualCodeNumericHeaderType headerType)
            : this(ManualCodeNumericCheckType.Dialog)
        {
            this.message = message;
            // The header text is chosen by the enum's numeric value.
            this.header.Ptr = (int)headerType;
        }

        /// <summary>
        /// None check type: the form closes on any request without asking.
        /// </summary>
        public ManualCodeNumeric(ManualCodeNumericHeaderType headerType)
            : this(ManualCodeNumericCheckType.None)
        {
            this.header.Ptr = (int)headerType;
        }

        #endregion

        #region ReaderReceived

        /// <summary>
        /// Types each character of the trimmed reader buffer as a digit and then presses Enter,
        /// which can close the form with OK. Any exception is swallowed.
        /// </summary>
        public void ReadBufferQR(object sender, Albeno.Pos.Devices.ReaderEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Albeno.Pos.Devices.ReaderQR.ReaderEventHandler(ReadBufferQR), new object[] { sender, e });
            }
            else
            {
                try
                {
                    if (this.active)
                    {
                        char c;
                        string buffer = e.BufferTrim;
                        for (int i = 0; i < buffer.Length; i++)
                        {
                            c = buffer[i];
                            this.OnDigit(c);
                        }
                        // Enter only acts if something reached whatSearch, so an empty scan leaves
                        // the form open.
                        this.OnEnter();
                    }
                    // Raised whether or not the input was typed in.
                    this.OnReaderReceived(e);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Same as ReadBufferQR but with the untrimmed buffer and no exception handling.
        /// </summary>
        public void ReadBuffer(object sender, Albeno.Pos.Devices.ReaderEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Albeno.Pos.Devices.Reader.ReaderEventHandler(this.ReadBuffer), new Object[] { sender, e });
            }
            else
            {
                if (active)
                {
                    char c;
                    string buffer = e.Buffer;
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        c = buffer[i];
                        OnDigit(c);
                    }
                    this.OnEnter();
                }
                this.OnReaderReceived(e);
            }
        }

        private event Albeno.Pos.Devices.Reader.ReaderEventHandler ReaderReceived;

        private void OnReaderReceived(Albeno.Pos.Devices.ReaderEventArgs e)
        {
            if (this.ReaderReceived != null)
                this.ReaderReceived(this, e);
        }
		#endregion

        #region Keys 

        /// <summary>
        /// Passes cancel=true, so a Dialog form asks even when the buffer holds text.
        /// </summary>
        protected override bool OnEscape()
        {
            if (!this.CheckOnClose(true))
                return false;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
            return true;
        }

        protected override bool OnArrow(Keys keys)
        {
            return true;
        }

        /// <summary>
        /// Deletes only when there is text; it reports the key as handled either way.
        /// </summary>
        protected override bool OnDelete()
        {
            if (this.whatSearch.Buffer.Length > 0)
            {
                this.digitsMaster.OnDelete();
                return true;
            }
            else
            {
                return true;
            }
        }

        private void whatSearch_EditsEnter(object sender, System.EventArgs e)
        {
            this.OnYes();
        }

        /// <summary>
        /// An empty buffer makes Enter do nothing except report the key as handled.
        /// </summary>
        override protected bool OnEnter()
        {
            if (whatSearch.Buffer.Length > 0)
            {
                digitsMaster.OnEnter();
                OnYes();
            }
            return true;
        }

        /// <summary>
        /// The D operator key acts as delete; other operators are left unhandled.
        /// </summary>
        protected override bool OnOperator(Keys keys)
        {
            if (keys == Keys.D)
            {
                OnDelete();
                return true;
            }
            else
            {
                return false;
            }
        }

        protected override bool OnDigit(char digit)
        {
            this.digitsMaster.OnDigit(digit);
            return true;
        }

        protected override bool OnYes()
        {
            if (!this.CheckOnClose(false))
                return false;
            this.DialogResult = DialogResult.OK;
            this.Close();
            return true;
        }

        protected override bool OnNo()
        {
            if (!this.CheckOnClose(false))
                return false;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
            return true;
        }
        #endregion

        public string BUFFER
        {
            get
            {
                return whatSearch.Buffer;
            }
        }

        /// <summary>
        /// Returns true when the form may close. Dialog trace: OK with "123" returns true without
        /// asking, Escape with "123" or OK with "" shows the Permit question.
        /// </summary>
        private bool CheckOnClose(bool cancel)
        {
            // None closes in every case, even when empty or cancelled.
            if (this.checkType == ManualCodeNumericCheckType.None)
                return true;

            // Text present and not a cancel means a real entry, so no confirmation is needed.
            if (!cancel && !string.IsNullOrEmpty(this.whatSearch.Buffer))
            {
                return true;
            }

            if (this.checkType == ManualCodeNumericCheckType.Dialog)
            {
                Permit p = new Permit(this.message, "DA LI STE SIGURNI?", true);
                p.CustomButtonText(7, 6);
                p.StartPosition = FormStartPosition.CenterScreen;
                p.ShowDialog(this);
                Logger.Log.InfoFormat("CheckOnClose / ManualCodeNumeric => Permit Dialog: {0}, Result: {1}", this.message, p.Result);
                // Only a Cancel answer keeps the dialog open. Any other answer lets it close.
                if (p.Result == ThreeStateResultType.Cancel)
                    return false;
                else
                    return true;
            }
            else
            {
                return true;
            }
        }
    }
}
