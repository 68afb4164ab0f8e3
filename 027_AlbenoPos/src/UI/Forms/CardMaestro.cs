/*
 * Two forms for typing a card number by hand. The header and message are painted above a NoSpace
 * entry field, and every forwarded key goes to an on-screen Letters keyboard bound to that field.
 * Confirming on the field closes with OK only when Buffer is not empty, while Escape or a click
 * released on the form's own surface closes with Cancel. CardManualAlter also builds a local copy
 * of the typed keys, in which ',' and '-' become '-', and reports that copy instead of the field's
 * text once it holds a dash.
 */
using System;
using System.Drawing;

using System.Windows.Forms;

using System.ComponentModel;



namespace Albeno.Pos.UI.Forms
{ 


    public class CardManual : Base
    {
        private System.ComponentModel.Container components = null;

        public CardManual()
        {
            
            // Double-buffered user painting, together with the empty OnPaintBackground, lets
            // OnPaint draw the whole surface in one pass.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.UserPaint, true);

            InitializeComponent();

            // Default texts come from the shared string table; the two-argument constructor
            // replaces them after this runs.
            this.header = Strings.List[5];
            this.message = Strings.List[318];

            // Binds the keyboard to the entry field; the key overrides below reach the field only
            // through lettersManual.
            this.lettersManual.Owner = this.nospaceManual;

            // Without a touch screen the keyboard is hidden, but the overrides below still forward
            // keys to it.
            if( false == Touch )
            {
                this.lettersManual.Visible = false;
            }
        
        }

        /// <summary>
        /// Chains to the default constructor first, so layout and binding are done before the texts
        /// are replaced.
        /// </summary>
        public CardManual(string header, string message) : this() 
        { 
            this.header = header;
            this.message = message;
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && (null != components)) components.Dispose();
            base.Dispose(disposing);
        }

        #region Properties

        [Browsable(false)]
        public string Buffer
        {
            get { return nospaceManual.Buffer; }
        }
        private void nospaceManual_EditsEnter(object sender, EventArgs e)
        {
            // An empty Buffer is ignored, so confirming with nothing typed leaves the form open.
            if (Buffer.Length > 0)
                this.OnClose(DialogResult.OK);
        }
        #endregion

        #region Private

        private void OnClose(DialogResult result)
        {
            DialogResult = result;
            Close();
        }

        #endregion


        #region Protected
        protected override void OnMouseDown(MouseEventArgs e)
        {
            _Hold = true;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Cancel needs a press that began on the form itself and a release inside the client
            // rectangle; a release outside only clears the flag.
            if (_Hold)
            {
                if (ClientRectangle.Contains(e.X, e.Y))
                    OnClose(DialogResult.Cancel);
            }

            _Hold = false;

            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The red header band is 22 px high, with the message in the 58 px strip below it.
            // White fill starts at Height - 280, which at the design height of 362 is y 82, just
            // above the 281 px taken by the docked field and keyboard.
            e.Graphics.Clear(Graphics.Colors.GrayLight);
            e.Graphics.FillRectangle(Graphics.Brushes.Red, 0, 0, Width, 22);
            e.Graphics.DrawString(header, Graphics.Fonts.Bold8, Graphics.Brushes.White, new RectangleF(1, 1, Width - 2, 20), Graphics.Formats.Center);
            e.Graphics.DrawString(message, Graphics.Fonts.Bold8, Graphics.Brushes.Black, new RectangleF(1, 23, Width - 2, 58), Graphics.Formats.CenterEllipsisWrap);
            e.Graphics.FillRectangle(Graphics.Brushes.White, 0, Height - 280, Width, 280);
            // The 236 x 176 image sits at a fixed spot. Its x of 272 centres it only at the 780 px
            // design width, since (780 - 236) / 2 = 272.
            e.Graphics.DrawImage(Graphics.Images.Albeno, new Rectangle(272, 114, 236, 176), 0, 0, 236, 176, GraphicsUnit.Pixel);
            e.Graphics.DrawRectangle(Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }

        /// <summary>
        /// Left empty because OnPaint clears the entire surface itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override bool OnBoard()
        {
            lettersManual.OnBoard();

            return true;
        }

        protected override bool OnDelete()
        {
            lettersManual.OnDelete();

            return true;
        }

        protected override bool OnDigit(char digit)
        {
            lettersManual.OnDigit(digit);

            return true;
        }

        protected override bool OnEnter()
        {
            lettersManual.OnEnter();
            return true;
        }

        protected override bool OnEscape()
        {
            // Escape cancels whatever has been typed.
            OnClose(DialogResult.Cancel);

            return true;
        }

        protected override bool OnLetter(char letter)
        {
            lettersManual.OnLetter(letter);

            return true;
        }

        /// <summary>
        /// Space is swallowed and never forwarded to the keyboard.
        /// </summary>
        protected override bool OnSpace()
        {
            return true;
        }
        #endregion
        /// <summary>
        /// Set on each press on the form and cleared on each release.
        /// </summary>
        private bool _Hold;
        private string header, message;
        private Albeno.Pos.UI.Controls.Letters lettersManual;
        private Albeno.Pos.UI.Controls.NoSpace nospaceManual;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lettersManual = new Albeno.Pos.UI.Controls.Letters();
            this.nospaceManual = new Albeno.Pos.UI.Controls.NoSpace();
            this.SuspendLayout();
            // 
            // lettersManual
            // 
            this.lettersManual.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lettersManual.Location = new System.Drawing.Point(0, 121);
            this.lettersManual.Name = "lettersManual";
            this.lettersManual.Size = new System.Drawing.Size(780, 241);
            this.lettersManual.TabIndex = 1;
            // 
            // nospaceManual
            // 
            this.nospaceManual.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.nospaceManual.Location = new System.Drawing.Point(0, 81);
            this.nospaceManual.Name = "nospaceManual";
            this.nospaceManual.Size = new System.Drawing.Size(780, 40);
            this.nospaceManual.TabIndex = 2;
            this.nospaceManual.EditsEnter += new System.EventHandler(this.nospaceManual_EditsEnter);
            // 
            // CardManual
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(780, 362);
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(780, 362);
            this.Controls.Add(this.nospaceManual);
            this.Controls.Add(this.lettersManual);
            this.Name = "Maestro";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Maestro";
            this.WindowState = System.Windows.Forms.FormWindowState.Normal;
            this.ResumeLayout(false);

        }
        #endregion
    }

    public class CardManualAlter : Base
    {
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Local record of keys: digits and letters as typed, ',' and '-' as '-'. It starts empty
        /// for each form instance and is read by Buffer.
        /// </summary>
        private string _buffer=string.Empty;
        public CardManualAlter()
        {
            
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.UserPaint, true);

            InitializeComponent();

            this.header = Strings.List[5];
            this.message = Strings.List[318];

            this.lettersManual.Owner = this.nospaceManual;
            // This variant lets the field hold up to 100 characters.
            this.nospaceManual.MaxLenOfBuffer = 100;
            if (false == Touch)
            {
                this.lettersManual.Visible = false;
            }
        
        }

        public CardManualAlter(string header, string message) : this() 
        { 
            this.header = header;
            this.message = message;
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && (null != components)) components.Dispose();
            base.Dispose(disposing);
        }

        #region Properties

        [Browsable(false)]
        public string Buffer
        {
            get {
                // For example, keys 4, 5, ',', 6 make _buffer "45-6", which is returned. Keys 4,
                // 5, 6 alone leave no dash, so the field's own text is returned instead.
                if (_buffer.Contains("-"))
                {
                    return _buffer;
                }
                else
                {
                    return nospaceManual.Buffer; 
                    
                }

            
            }
        }
        private void nospaceManual_EditsEnter(object sender, EventArgs e)
        {
            // Goes through Buffer, so a local copy holding a dash counts as content even when the
            // field is empty.
            if (Buffer.Length > 0)
                this.OnClose(DialogResult.OK);
        }
        #endregion

        #region Private

        private void OnClose(DialogResult result)
        {
            DialogResult = result;
            Close();
        }

        #endregion


        #region Protected
        protected override void OnMouseDown(MouseEventArgs e)
        {
            _Hold = true;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Same press-and-release cancel as in CardManual: both ends must fall on the form's
            // own client area.
            if (_Hold)
            {
                if (ClientRectangle.Contains(e.X, e.Y))
                    OnClose(DialogResult.Cancel);
            }

            _Hold = false;

            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Graphics.Colors.GrayLight);
            e.Graphics.FillRectangle(Graphics.Brushes.Red, 0, 0, Width, 22);
            e.Graphics.DrawString(header, Graphics.Fonts.Bold8, Graphics.Brushes.White, new RectangleF(1, 1, Width - 2, 20), Graphics.Formats.Center);
            e.Graphics.DrawString(message, Graphics.Fonts.Bold8, Graphics.Brushes.Black, new RectangleF(1, 23, Width - 2, 58), Graphics.Formats.CenterEllipsisWrap);
            e.Graphics.FillRectangle(Graphics.Brushes.White, 0, Height - 280, Width, 280);
            e.Graphics.DrawImage(Graphics.Images.Albeno, new Rectangle(272, 114, 236, 176), 0, 0, 236, 176, GraphicsUnit.Pixel);
            e.Graphics.DrawRectangle(Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override bool OnBoard()
        {
            lettersManual.OnBoard();

            return true;
        }

        /// <summary>
        /// A single delete removes the last character of the local copy, as the field may lose
        /// only one character.
        /// </summary>
        protected override bool OnDelete()
        {
            // The keyboard handles its own delete. On an empty local copy the check below skips
            // trimming, so extra deletes leave it unchanged.
            lettersManual.OnDelete();

            if (_buffer.Length > 0)
                _buffer = _buffer.Substring(0, _buffer.Length - 1);

            return true;
        }

        /// <summary>
        /// Appends one character. Every digit, letter and dash key passes through here.
        /// </summary>
        private void SetBuffer(char chr)
        {
              _buffer += chr;
          

        }

        protected override bool OnDigit(char digit)
        {
            lettersManual.OnDigit(digit);
             // Each digit goes both to the keyboard and to the local copy.
             SetBuffer(digit);
            
            return true;
        }

        protected override bool OnEnter()
        {
            lettersManual.OnEnter();
            return true;
        }

        protected override bool OnEscape()
        {
            OnClose(DialogResult.Cancel);

            return true;
        }

        protected override bool OnLetter(char letter)
        {
            // Letters are recorded the same way as digits.
            lettersManual.OnLetter(letter);
            SetBuffer(letter);

            return true;
        }

        protected override bool OnSpecial(char character)
        {
            // ',' and '-' go only into the local copy as '-' and are not forwarded to the
            // keyboard, so only Buffer shows the dash. Any other special key returns false and is
            // left unhandled here.
            if (character == ','||character=='-')
            {
                SetBuffer('-');
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Space is neither forwarded nor recorded in the local copy.
        /// </summary>
        protected override bool OnSpace()
        {
            return true;
        }
        #endregion
        /// <summary>
        /// Same press flag as in CardManual, armed on press and cleared on release.
        /// </summary>
        private bool _Hold;
        private string header, message;
        private Albeno.Pos.UI.Controls.Letters lettersManual;
        private Albeno.Pos.UI.Controls.NoSpace nospaceManual;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lettersManual = new Albeno.Pos.UI.Controls.Letters();
            this.nospaceManual = new Albeno.Pos.UI.Controls.NoSpace();
            this.SuspendLayout();
            // 
            // lettersManual
            // 
            this.lettersManual.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lettersManual.Location = new System.Drawing.Point(0, 121);
            this.lettersManual.Name = "lettersManual";
            this.lettersManual.Size = new System.Drawing.Size(780, 241);
            this.lettersManual.TabIndex = 1;
            // 
            // nospaceManual
            // 
            this.nospaceManual.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.nospaceManual.Location = new System.Drawing.Point(0, 81);
            this.nospaceManual.Name = "nospaceManual";
            this.nospaceManual.Size = new System.Drawing.Size(780, 40);
            this.nospaceManual.TabIndex = 2;
            this.nospaceManual.EditsEnter += new System.EventHandler(this.nospaceManual_EditsEnter);
            // 
            // CardManualAlter
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(780, 362);
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(780, 362);
            this.Controls.Add(this.nospaceManual);
            this.Controls.Add(this.lettersManual);
            this.Name = "Maestro";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Maestro";
            this.WindowState = System.Windows.Forms.FormWindowState.Normal;
            this.ResumeLayout(false);

        }
        #endregion
    }



}
