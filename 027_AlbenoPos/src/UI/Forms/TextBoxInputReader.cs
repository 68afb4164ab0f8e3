/*
 * A full-screen, borderless, topmost form that reads one line of typed or scanned text and either
 * echoes it raw or, for the MScan layout, turns it into a basket ID and a card number. Keystrokes
 * go to a text box placed far off-screen. Enter sends its text to the layout's handler, which
 * writes status lines to messageInfoDisplay for OnPaint to draw. Callers read Buffer and
 * InputReaderItems after the form closes. Escape, the end button, a declined offer and a declined
 * retry all close the form with the items emptied.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    internal class TextBoxInputReader : Form
    {                 
        private InputReaderItemsCollection inputReaderItemsCollection;
        /// <summary>
        /// Status lines drawn top to bottom by OnPaint, alternating black and red. Handlers clear
        /// it on every key press and when resetting.
        /// </summary>
        private IList<String> messageInfoDisplay;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        InputReaderLayoutType layoutType;
        private System.Windows.Forms.TextBox textBox1;
        Albeno.Pos.Hosts.Host host;        

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// MessageInit needs the list created and layoutType set first, so both happen before it.
        /// The host is stored last; only the MScan handler reads it.
        /// </summary>
        public TextBoxInputReader(InputReaderLayoutType layoutType, Host host)
        {            
            InitializeComponent();
            messageInfoDisplay = new List<string>();
            this.layoutType = layoutType;
            MessageInit();
            // KeyPreview is on, but this handler is attached to the text box, so it runs only
            // while the text box has focus.
            textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(textBox1_KeyDown);            
            OnInit();
            ActiveControl = textBox1;
            textBox1.Focus();
            // Moving the text box far outside the 800x600 client area hides it while it keeps
            // focus, so input lands there unseen.
            textBox1.Location= new System.Drawing.Point(10000,10000);
            inputReaderItemsCollection = new InputReaderItemsCollection();
            this.host = host;
        }

        private void OnInit()
        {
            // Runs after InitializeComponent and overrides some designer values, such as
            // AutoScaleBaseSize (5,14 instead of 5,13) and Name.
            AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            BackColor = System.Drawing.Color.FromArgb(((System.Byte)(184)), ((System.Byte)(181)), ((System.Byte)(169)));
            CausesValidation = false;
            ClientSize = new System.Drawing.Size(800, 600);
            Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            KeyPreview = true;
            MinimumSize = new System.Drawing.Size(800, 600);
            Name = "Base";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            TopMost = true;
            WindowState = System.Windows.Forms.FormWindowState.Maximized;
        }        

        private void MessageInit()
        {        
            switch (this.layoutType)
            {
                // Only MScan shows an initial scan prompt. Other layouts start with no
                // message.
                case InputReaderLayoutType.MScan:
                    {
                        messageInfoDisplay.Add(string.Format("SKENIRAJTE QR KOD SA MOBILNOG TELEFONA"));
                        break;
                    }                
            }    
        }                        

        private void TextReaderMScan()
        {            
            bool showRepeatMessage = false;
            Buffer = textBox1.Text;
            long basketID= 0;
            string cardNumber = string.Empty;            

            // The code is cut after the last '=', or the last '+' when there is no '='. The cut
            // character is kept, so "abc=xyz" becomes "abc=". With neither character the index is
            // -1 and Substring yields an empty string.
            int lastIndex = Buffer.LastIndexOf('=');

            if (lastIndex == -1)
            {
                lastIndex = Buffer.LastIndexOf('+');
            }

            Buffer = Buffer.Substring(0, lastIndex + 1);
            FraudManagementHelperUtil.FraudManagementHelper.QRBasketData basketResult;            
            try
            {
                // The host's user, point and sector must all be set here; the sector Id goes to
                // the parser with the trimmed code.
                basketResult= FraudManagementHelperUtil.FraudManagementHelper.ProcessQRData(Buffer, this.host.User.Point.Sector.Id);
                
                basketID= basketResult.basketId;
                cardNumber= basketResult.cardCRD;

                // The expiry is read as two year digits plus 2000, then two month digits. The day
                // is the month's last day, so February of a leap year gives 29. A bad number or a
                // month outside 1..12 throws and reaches the catch below.
                int year = int.Parse(basketResult.cardEXP.Substring(0, 2)) + 2000;
                int month = int.Parse(basketResult.cardEXP.Substring(2, 2));
                int days = System.DateTime.DaysInMonth(year, month);

                DateTime cardValidityDate = new DateTime(year, month, days);
                DateTime today = DateTime.Now.Date;

                messageInfoDisplay.Add(string.Format("ID Korpe: {0}", basketID));
                messageInfoDisplay.Add(string.Format("Velsaren: {0}", cardNumber));
                messageInfoDisplay.Add(string.Format("Datum važenja: {0}", cardValidityDate.ToString("dd.MM.yyyy")));

                if (!basketResult.noAdditionalItems)
                {
                    messageInfoDisplay.Add(">> Kupac želi dodatne artikle pre zaključenja kupovine");                    
                }

                if (basketResult.protectionFlag)
                {
                    messageInfoDisplay.Add("** POTROŠAČKA KORPA SADRŽI ARTIKLE SA ZAŠTITOM OD KRAĐE **");
                }
                
                // Only dates after the month's last day count as expired, so the card still passes
                // on that last day.
                if (today>cardValidityDate)
                {
                    messageInfoDisplay.Add("Greška obrade: Velsaren istekla!!!");
                    showRepeatMessage = true;
                }

                // Checked only when the card has not expired, so at most one of these two error
                // lines is added.
                if (!showRepeatMessage && !basketResult.isOK)
                {
                    messageInfoDisplay.Add("Greška obrade: Učitani kod nije u korektnom formatu...".ToUpper());
                    showRepeatMessage = true;
                }                        
                                               
                Invalidate();
            }
            catch (Exception)
            {
                // Any exception from parsing, date building or processing ends up as the same
                // format-error message and a retry prompt.
                messageInfoDisplay.Add("Greška obrade: Učitani kod nije u korektnom formatu...".ToUpper());
                Invalidate();
                showRepeatMessage = true;                
            }
            
            if (showRepeatMessage)
            {
                bool retry = Permit.Show(this, "Da li želite da pokušate ponovo?", "Greška prilikom učitavanja podataka");
                Reseter();
                Invalidate();

                // A retry leaves the form open and shows the scan prompt again. Reseter has
                // already cleared the text box for the next scan.
                if (retry)
                {
                    messageInfoDisplay.Add(string.Format("SKENIRAJTE QR KOD SA MOBILNOG TELEFONA"));
                    Invalidate();
                    return;
                }
            }
            else
            {
                bool option = Permit.Show(this, "Da li želite da nastavite sa kupovinom putem Sken za tren?", "Podaci su uspešno učitani");

                // Declining resets and then falls through to Close, so the caller sees an empty
                // Buffer and no items.
                if (!option)
                {
                    Reseter();
                    Invalidate();                    
                }
                else
                {
                    // Only this path fills the items. BasketID is stored as Long text and
                    // CardNumber as String, and both stay readable after Close.
                    this.inputReaderItemsCollection.Add(InputReaderType.BasketID, new InputReaderItem(InputReaderType.BasketID, InputReaderDataType.Long, basketID.ToString()));
                    this.inputReaderItemsCollection.Add(InputReaderType.CardNumber, new InputReaderItem(InputReaderType.CardNumber, InputReaderDataType.String, cardNumber.ToString()));                    
                }
            }                        
            Close();
        }        

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {            
            // This runs on every key, not just Enter, so any keystroke wipes earlier messages and
            // items.
            messageInfoDisplay.Clear();
            inputReaderItemsCollection.Clear();         
           
            if (e.KeyCode == Keys.Enter)
            {
                if (textBox1.Text.Length > 0)
                {
                    switch (this.layoutType)
                    {
                        case InputReaderLayoutType.MScan:
                            {
                                this.TextReaderMScan();
                               
                                break;
                            }
                        default:
                            {
                                // Non-MScan layouts keep the whole text unchanged in Buffer and
                                // close after showing it.
                                Buffer = textBox1.Text;
                                MessageAlert.Show(this, "Pročitano u RAW formatu = " + Buffer);
                                Close();
                                break;
                            }
                    }                    
                }
                else
                {
                    // Enter on an empty box leaves the form open with a warning line.
                    Buffer = String.Empty;
                    this.inputReaderItemsCollection.Clear();
                    this.messageInfoDisplay.Add("Niste učitali podatke!!!");
                }
                Invalidate();
            }
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(255)));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(138)), ((System.Byte)(136)), ((System.Byte)(130)));
            this.buttonEnd.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(335, 1);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(198)), ((System.Byte)(107)));
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new System.Drawing.Size(131, 34);
            this.buttonEnd.TabIndex = 7;
            this.buttonEnd.TabStop = false;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(24, 79);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(750, 20);
            this.textBox1.TabIndex = 13;
            // 
            // TextBoxInputReader
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.buttonEnd);
            this.Name = "TextBoxInputReader";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            // Red header strip, 35 pixels tall, across the top; the end button sits inside it.
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 1, 1, this.Width - 1, 35); 


            float positionTop = 75;
            float positionLeft = 5;
            float height = 55;
            int i = 0;
            foreach (String text in messageInfoDisplay)
            {
                i++;                
                // Odd entries (1st, 3rd, ...) are black and even ones red. Each row is 55 high
                // from top 75, so the third line starts at 75 + 2*55 = 185.
                if (i % 2 != 0)
                {
                    e.Graphics.DrawString(text, Albeno.Pos.UI.Graphics.Fonts.Bold18, UI.Graphics.Brushes.Black, new System.Drawing.RectangleF(positionLeft, positionTop, this.Width - 2, height), Albeno.Pos.UI.Graphics.Formats.CenterEllipsisWrap);
                }
                else
                {
                    e.Graphics.DrawString(text, Albeno.Pos.UI.Graphics.Fonts.Bold18, UI.Graphics.Brushes.Red, new System.Drawing.RectangleF(positionLeft, positionTop, this.Width - 2, height), Albeno.Pos.UI.Graphics.Formats.CenterEllipsisWrap);
                }
                positionTop += height;
            }            
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                buttonEnd_Clicked(this, null);
            }

            // The base result is ignored and false is always returned. Escape has already closed
            // the form through the end-button handler.
            base.ProcessDialogKey(keyData);

            return false;
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            // Buffer and the items are cleared after Close is called, so a caller reading them
            // after the form closes sees them empty.
            Close();
            Buffer = String.Empty;
            inputReaderItemsCollection.Clear();
        }

        /// <summary>
        /// Clears the text, the stored results and the messages, then refocuses the hidden text box
        /// so the next scan lands there.
        /// </summary>
        private void Reseter()
        {            
            Buffer = String.Empty;
            inputReaderItemsCollection.Clear();
            textBox1.Text = String.Empty;
            messageInfoDisplay.Clear();
            ActiveControl = textBox1;
            textBox1.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        [System.ComponentModel.Browsable(false)]
        public String Buffer
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only access to the stored collection. It holds BasketID and CardNumber only after
        /// an accepted MScan read.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public InputReaderItemsCollection InputReaderItems
        {
            get
            {
                return inputReaderItemsCollection;
            }
        }
    }
}
