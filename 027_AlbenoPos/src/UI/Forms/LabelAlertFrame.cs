/*
 * A composite control that layers a plain message label over a blinking LabelAlert frame and can
 * clear the message after a timeout. The constructors size both children, inset the message by the
 * border width and start the frame blinking. Only the three-colour constructor enables the
 * timeout. MessageLabel, also reached through MessageSet, sets the text and background. With a
 * timeout, a non-empty message starts a System.Timers.Timer whose Elapsed handler calls
 * MessageLabel with an empty string; that call stops the timer, drops it and raises
 * EpMessageAlertStop with TimerStopped true. Subscriptions to that event are kept in oe through
 * lock-free compare-exchange.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Statusna labela<para/>
    /// 09.02.2017 ... Statusna labela sa displaya za ukazivanje promene iznosa na kom zaslon iznosa. 
    /// Analogno je gremlin kucici u kui.
    /// </summary>
    internal class LabelAlertFrame : System.Windows.Forms.Control
    {
        /// <summary>
        /// Delegat poruka
        /// </summary>
        public delegate void EpMessageAlertStopEventHandler(object sender, EpMessageAlertStopEventArgs e);
        /// <summary>
        /// Poruka labela
        /// </summary>
        private string _Message;
        /// <summary>
        /// Frejm statusa
        /// </summary>
        private LabelAlert statusFrame;
        /// <summary>
        /// Statusna kontrola
        /// </summary>
        private Label statusMessage;
        /// <summary>
        /// Default container
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Trajanje pop up poruke u milisekundama
        /// </summary>
        private int timer;

        /// <summary>
        /// Opseg - argumenti i okidac
        /// </summary>
        private EpMessageAlertStopEventHandler oe;
        /// <summary>
        /// Argumenti
        /// </summary>
        private EpMessageAlertStopEventArgs eArgs;

        /// <summary>
        /// Pop up timer
        /// </summary>
        private System.Timers.Timer time;

        /// <summary>
        /// Background used for a non-empty message; the three-colour constructor replaces it with
        /// bojaBackMessage.
        /// </summary>
        private System.Drawing.Color messageBackInfo = Colors.Orange;

        /// <summary>
        /// Default pozadina ukoliko se ne salje specificna boja
        /// </summary>
        private System.Drawing.Color messageBackEmpty = Colors.Red;

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="message">Poruka</param>
        /// <param name="bojaBackDefault">Inicijalna/dizajnerska boja statusne labele</param>
        /// <param name="bojaStatic">Boje u static</param>
        /// <param name="bojaFadeIn">Boje u naglasku</param>
        /// <param name="bojaFadeOut">Boje u tlu</param>
        /// <param name="controlSize">Control Size</param>
        /// <param name="frameSize">Frame border</param>
        public LabelAlertFrame(string message, System.Drawing.Color bojaBackDefault, System.Drawing.Color bojaStatic, System.Drawing.Color bojaFadeIn, System.Drawing.Color bojaFadeOut, Size controlSize, int frameSize)
        {
            // These styles give double-buffered painting to this control only; the child labels
            // keep their own painting styles.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            // Must run first, because it creates statusFrame and statusMessage, which every
            // following line dereferences.
            InitializeComponent();

            statusFrame.Font = Fonts.Bold8;
            statusMessage.Font = Fonts.Bold8;

            // Overrides the designer ClientSize, and the frame is then stretched to the full
            // control at the origin.
            Size = controlSize;

            statusFrame.Size = this.Size;
            statusFrame.Location = new System.Drawing.Point(0, 0);
            // Starts the frame's 450 ms blink timer and shows it. The colours assigned below still
            // apply, because each tick reads the colour fields when it fires.
            statusFrame.StatusLabele = LabelAlert.Status.Aktivna;
            // The fade colours are passed crosswise. Each tick swaps both fore and back colours
            // anyway, so this only changes which pair shows on even ticks.
            statusFrame.BojaFadeIn = bojaFadeOut;
            statusFrame.BojaFadeOut = bojaFadeIn;
            statusFrame.BojaStatic = bojaStatic;
            statusMessage.Text = message;

            // The message is inset by frameSize on every side. For example, 480x140 with frameSize
            // 4 gives 472x132 at (4,4). With frameSize 0, from the three-colour constructor, it
            // covers the whole frame.
            statusMessage.Size = new System.Drawing.Size(Size.Width - frameSize * 2, Size.Height - frameSize * 2);
            statusMessage.Location = new System.Drawing.Point(frameSize, frameSize);
        }

        /// <summary>
        /// Modifikovan CTOR 15.09.2017 (basefont u estimaciji)
        /// </summary>
        /// <param name="message"></param>
        /// <param name="bojaBackDefault"></param>
        /// <param name="bojaStatic"></param>
        /// <param name="bojaFadeIn"></param>
        /// <param name="bojaFadeOut"></param>
        /// <param name="controlSize"></param>
        /// <param name="frameSize"></param>
        /// <param name="font"></param>
        public LabelAlertFrame(string message, System.Drawing.Color bojaBackDefault, System.Drawing.Color bojaStatic, System.Drawing.Color bojaFadeIn, System.Drawing.Color bojaFadeOut, Size controlSize, int frameSize, System.Drawing.Font font)
            : this(message, bojaBackDefault, bojaStatic, bojaFadeIn , bojaFadeOut , controlSize , frameSize)
        {
            // The chained constructor has already run, so these fonts overwrite the Bold8 fonts it
            // set.
            statusFrame.Font = font;
            statusMessage.Font = font;
        }

        /// <summary>
        /// CTOR sa tri boje i tajmerom
        /// </summary>
        /// <param name="message">Poruka</param>
        /// <param name="bojaStatic">Pozadina kontrole</param>
        /// <param name="bojaBackMessage">Boja pozadine labele</param>
        /// <param name="controlSize">Control Size</param>
        /// <param name="times">SetTextStatusMessage sekunde za prikaz pop up poruke (0 je default 30)</param>
        public LabelAlertFrame(string message, System.Drawing.Color bojaStatic, System.Drawing.Color bojaBackMessage, Size controlSize, int times)
            : this(message, bojaStatic, bojaStatic, bojaStatic, bojaStatic, controlSize, 0)
        {
            // Seconds become milliseconds, and zero or negative means 30 seconds: times 0 gives
            // 30000, times 5 gives 5000.
            timer = times > 0 ? times : 30 ; timer *= 1000;
            messageBackInfo = bojaBackMessage;
            messageBackEmpty = bojaStatic;
        }
        /// <summary>
        /// Postavlja text...
        /// </summary>
        /// <param name="texter"></param>
        public void SetTextStatusMessage(string texter)
        {
            // Unlike MessageLabel, this does not marshal to the UI thread, start the timer or
            // change the background. Any exception is discarded and the old text stays.
            try
            {
                statusMessage.Text = texter;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event sa Pop up prozora
        /// </summary>
        public event EpMessageAlertStopEventHandler EpMessageAlertStop
        {
            add
            {
                // Reads the current list, builds the combined delegate and publishes it only if oe
                // still holds the list that was read. Otherwise h receives the newer list and the
                // loop retries, so concurrent subscribers are not lost.
                EpMessageAlertStopEventHandler h = this.oe;
                EpMessageAlertStopEventHandler a;
                do
                {
                    a = h;
                    EpMessageAlertStopEventHandler v = (EpMessageAlertStopEventHandler)System.Delegate.Combine(a, value);
                    h = System.Threading.Interlocked.CompareExchange<EpMessageAlertStopEventHandler>(ref this.oe, v, a);
                }
                while ((object)h != (object)a);
            }
            remove
            {
                // The same compare-exchange retry as add, using Delegate.Remove.
                EpMessageAlertStopEventHandler h = this.oe;
                EpMessageAlertStopEventHandler a;
                do
                {
                    a = h;
                    EpMessageAlertStopEventHandler v = (EpMessageAlertStopEventHandler)System.Delegate.Remove(a, value);
                    h = System.Threading.Interlocked.CompareExchange<EpMessageAlertStopEventHandler>(ref this.oe, v, a);
                } while ((object)h != (object)a);
            }
        }
        /// <summary>
        /// Okida event zaustavljanja pop up poruke
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnEpMessageAlertStopEventHandler(EpMessageAlertStopEventArgs e)
        {
            // oe is null when nobody has subscribed, so the event is then not raised.
            if (oe != null)
            {
                oe(this, e);
            }
        }
        /// <summary>
        /// Poruke pop up prozora
        /// </summary>
        /// <param name="value"></param>
        public void MessageLabel(string value)
        {
            try
            {
                // timer stays 0 unless the three-colour constructor ran, so the other constructors
                // only set the text.
                if (timer > 0)
                {
                    if (InvokeRequired)
                    {
                        // Elapsed runs on a thread-pool thread, so the timeout callback lands here
                        // and is re-run synchronously on the UI thread.
                        Invoke(new Action<string>(MessageLabel), new object[] { value });
                        return;
                    }
                    statusMessage.Text = value;
                    // A second non-empty message while the timer exists only replaces the text.
                    // The countdown is not restarted and still runs from the first message.
                    if (value != string.Empty)
                    {
                        if (time == null)
                        {
                            time = new System.Timers.Timer();
                            time.Interval = timer;
                            time.Enabled = true;
                            time.Start();
                            // The timer auto-resets by default, but the first Elapsed call clears
                            // the message, which stops the timer and sets time to null. The null
                            // check skips a tick that was already queued.
                            time.Elapsed += ((System.Object sender, System.Timers.ElapsedEventArgs args) =>
                            {
                                if (time != null)
                                {
                                    MessageLabel(string.Empty);
                                }
                            });
                        }
                    }
                    else
                    {
                        // An empty message with no running timer raises no event. Clearing by hand
                        // during a countdown stops it and raises the event as the timeout would.
                        if (time != null)
                        {
                            time.Interval = timer;
                            time.Enabled = true;
                            time.Stop();
                            time.Elapsed -= ((System.Object sender, System.Timers.ElapsedEventArgs args) =>
                            {
                                time.Dispose();
                            });
                            // Nulling the field makes the next non-empty message create a fresh
                            // timer.
                            time = null;
                            eArgs = new EpMessageAlertStopEventArgs(true);
                            OnEpMessageAlertStopEventHandler(eArgs);
                        }
                    }
                }
                else
                {
                    // Without a timeout, text is shown indefinitely and no event is ever raised.
                    statusMessage.Text = value;
                }

                // Non-empty text gets messageBackInfo and empty text gets messageBackEmpty. A null
                // value throws here and is swallowed, leaving the background unchanged.
                statusMessage.BackColor = value.Length > 0 ? messageBackInfo : messageBackEmpty;

            }
            catch
            {
                /// Nista...
            }
        }

        /// <summary>
        /// Sizes, locations and fonts here are defaults that the constructors overwrite.
        /// statusMessage is added first, so it sits on top and the frame's blinking shows only
        /// around the inset border.
        /// </summary>
        private void InitializeComponent()
        {
            this.statusFrame = new LabelAlert();
            this.statusMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // statusFrame
            // 
            this.statusFrame.BojaFadeIn = System.Drawing.Color.Crimson;
            this.statusFrame.BojaFadeOut = System.Drawing.Color.WhiteSmoke;
            this.statusFrame.BojaStatic = System.Drawing.Color.Black;
            this.statusFrame.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.statusFrame.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.statusFrame.Location = new System.Drawing.Point(7, 42);
            this.statusFrame.Name = "label1";
            this.statusFrame.Size = new System.Drawing.Size(466, 39);
            this.statusFrame.TabIndex = 12;
            this.statusFrame.Text = "...";
            this.statusFrame.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // statusMessage
            // 
            this.statusMessage.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.statusMessage.Location = new System.Drawing.Point(182, 67);
            this.statusMessage.Name = "label2";
            this.statusMessage.Size = new System.Drawing.Size(100, 23);
            this.statusMessage.TabIndex = 13;
            this.statusMessage.Text = "...";
            this.statusMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // LabelAlertFrame
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(194)))), ((int)(((byte)(184)))));
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(480, 140);
            this.Controls.Add(this.statusMessage);
            this.Controls.Add(this.statusFrame);
            this.Name = "LabelAlertFrame";
            this.ResumeLayout(false);

        }

        /// <summary>
        ///Cleanup
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The child labels are in Controls, so base.Dispose disposes them, including the
            // frame's control.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
 
        /// <summary>
        /// Setter na text labele
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Category("Albeno")]
        [System.ComponentModel.Description("Text message")]

        public string MessageSet
        {
            set
            {
                // Goes through MessageLabel, so the timeout, event and background rules all apply.
                MessageLabel(value);
            }
        }


        /// <summary>
        /// Setter fonta statusne labele
        /// </summary>
        [System.ComponentModel.Category("Albeno")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("Font message")]

        public System.Drawing.Font MessageFont 
        {
            set
            {
                this.statusMessage.Font = value;
            }

        }
        
        /// <summary>
        /// Boja fonta da bude markantniji
        /// </summary>
        [System.ComponentModel.Category("Albeno")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("Font message color")]

        public System.Drawing.Color MessageFontColor
        {
            set
            {
                // Gives one colour to the message, this control and the frame. While the frame is
                // blinking, each tick overwrites the frame's ForeColor.
                statusMessage.ForeColor = ForeColor = statusFrame.ForeColor = value; 
            }
        }
    }
}
