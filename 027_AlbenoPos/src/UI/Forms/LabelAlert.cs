using System;
using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Statusna labela koja treperi jednom od zadatih boja (Kod kasira za ukazivanje nevidljive scanirane robe)
    /// Za kod kupca za ukazivanje na promenjen iznos sa | na .
    /// </summary>
    internal class LabelAlert : System.Windows.Forms.Label
    {
        /// <summary>
        /// Za naglasak statusne labele
        /// </summary>
        public enum Status { Vidljiva = 1, Nevidljiva, Aktivna }
        
        /// <summary>
        /// Statusni colors ... ova verzija nije seamless plus nekad lagani rad tajmera blokira 
        /// display thread na svom threadu.
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// Sprecava da eventi istog tipa (elapsed) da se sudaraju u memoriji
        /// 14.11.2016 ... i lose se iscrtava i dolazi do greske u edit boxu
        /// </summary>
        private long syncPoint;

        /// <summary>
        /// Counter na blinks
        /// </summary>
        private int xCntr;

        /// <summary>
        /// Default back color 09.02.2017 (ako na timer tick dodirnem labelu da mi se ne prebacuje na znak ? -> "propusta ulaz u timer event"
        /// </summary>
        private System.Drawing.Color xBojaBackDefault;

        /// <summary>
        /// Statusne boje za display 09.02.2017 ... iznos se prebacuje sa | na .
        /// Slobodan text je Times new roman sa modifikovanim . ... 
        /// mali | iskreno nisam siguran u ulogu čivije je glava iz indeksiranja ...
        /// </summary>
        private System.Drawing.Color xBojaStatic = Color.Black;

        /// <summary>
        /// Boja kada se prepoznaje sa text ? na text |
        /// </summary>
        private System.Drawing.Color xBojaFadeIn = Color.Crimson;

        /// <summary>
        /// Slobodna boja
        /// </summary>
        private System.Drawing.Color xBojaFadeOut = Color.Silver;

        /// <summary>
        /// Da li je statusna labela prekontrolisana i da li je scanirano nesto
        /// </summary>
        public Status xStatusLabele = Status.Nevidljiva;

        /// <summary>
        /// Dizajner/default
        /// </summary>
        public LabelAlert()
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, so
            // every colour change must be marshalled back through Invoke in BlinkLabel.
            timer = new System.Timers.Timer();

            // One colour swap every 450 ms; a full two-colour cycle therefore takes 900 ms.
            timer.Interval = 450;

            timer.AutoReset = true;

            // Elapsed can fire again while a previous handler is still running on another pool
            // thread; syncPoint keeps those calls from overlapping.
            timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);

            syncPoint = 0;

            // Captured at construction, so a BackColor set later in the designer is only used if
            // BojaBackDefault is also set.
            xBojaBackDefault = this.BackColor;
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Albeno")]
        [System.ComponentModel.Description("Boja inicijalna")]

        /// <summary>
        /// Inicijalna boja statusne labele tj dizajnerska 
        /// </summary>
        public System.Drawing.Color BojaBackDefault
        {
            set
            {
                xBojaBackDefault = value;
            }
            get
            {
                return xBojaBackDefault;
            }
        }



        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Albeno")]
        [System.ComponentModel.Description("Boja naglasavanja")]

        /// <summary>
        /// Boja statusne labele kada treperi
        /// </summary>
        public System.Drawing.Color BojaFadeIn
        {
            set
            {
                xBojaFadeIn = value;
            }
            get
            {
                return xBojaFadeIn;
            }
        }


        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Albeno")]
        [System.ComponentModel.Description("Boja diskretnog naglasavanja")]

        /// <summary>
        /// Boja statusne labele van treptanja
        /// </summary>
        public System.Drawing.Color BojaFadeOut
        {
            set
            {
                xBojaFadeOut = value;
            }
            get
            {
                return xBojaFadeOut;
            }
        }


        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Albeno")]
        [System.ComponentModel.Description("Boja labele u statusu mirovanja")]

        /// <summary>
        /// Statusna boja kada ne treperi
        /// </summary>
        public System.Drawing.Color BojaStatic
        {
            set
            {
                xBojaStatic = value;
            }
            get
            {
                return xBojaStatic;
            }
        }

        /// <summary>
        /// Naglasavanje polja tj kontrole
        /// </summary>
        public Status StatusLabele
        {
            set
            {
                xStatusLabele = value;
                // Setting the status immediately starts or stops blinking; there is no getter, so
                // the current state is only readable from the public field.
                meLabelStatusInvoker(value);
            }
        }

        /// <summary>
        /// Delegat
        /// </summary>
        delegate void Blink();

        /// <summary>
        /// Invokes simple status
        /// </summary>
        /// <param name="xStat">Enum</param>
        private void meLabelStatusInvoker(Status xStat)
        {
            // Pumps pending window messages first, so a blink already queued through Invoke can
            // finish before the wait loop below blocks this thread.
            Application.DoEvents();

            // Only Aktivna starts the timer; the label stays visible and keeps its current colours
            // until the first tick.
            if (xStat == LabelAlert.Status.Aktivna)
            {
                timer.Start();
                this.Visible = true;
                return;
            }

            // Stopping does not cancel a tick already running, so the loop below waits for it
            // before the static colours are applied.
            timer.Stop();

            /// 16.11.2016 - copyright se pojavljivalo i nestajalo (default ? text #text ?)
            while (System.Threading.Interlocked.Read(ref syncPoint) != 0)
            {
                // If this runs on the UI thread while a tick is blocked in Invoke, the wait only
                // ends once that Invoke can be served.
                if (!this.InvokeRequired)
                {
                    Application.DoEvents();
                }
                System.Threading.Thread.Sleep(10);
            }

            // Resets both colours so a stopped label never stays in a half-blinked state.
            this.ForeColor = xBojaStatic;
            this.BackColor = xBojaBackDefault;

            if (xStat == LabelAlert.Status.Nevidljiva)
            {
                this.Visible = false;
                return;
            }

            this.Visible = true;
        }

        /// <summary>
        /// Blinks label
        /// </summary>
        private void BlinkLabel()
        {
            Blink d = null;

            try
            {
                if (d == null)
                {
                    d = new Blink(() =>
                    {
                        // The counter's parity picks the pair: even gives FadeIn on FadeOut, odd
                        // the reverse. At 1, 2, 3 the colours alternate each tick.
                        xCntr++;
                        if (xCntr % 2 == 0)
                        {
                            this.ForeColor = xBojaFadeIn;
                            this.BackColor = xBojaFadeOut;
                        }
                        else
                        {
                            this.ForeColor = xBojaFadeOut;
                            this.BackColor = xBojaFadeIn;
                        }
                    });
                }

                // Invoke blocks the timer thread until the UI thread has run the swap, so
                // syncPoint stays set for the whole repaint.
                if (this.InvokeRequired)
                {
                    this.Invoke(d);
                }
                else
                {
                    // Reached when the call already comes from the UI thread.
                    d();
                }
            }
            catch
            {
                /// Nothing ..
            }
        }

        /// <summary>
        /// Trep - 16.11.2016 ... Trep greska se desila ovde pa zbog encapsulacije statusne labele konkretne zgodno 
        /// labela je dobar candidate za ovaj scenario...
        ///13.11.2016 13:46:35  E/P Izuzetak treap:     System.InvalidOperationException: Sinhrona operacija nije dozvoljena u ovom kontekstu.
        ///   at System.Windows.Forms.Control.set_Visible(Boolean value)
        ///   at Albeno.Pos.UI.Forms.AlertFish.LabelAlertFrame.timer_Elapsed(Object sender, ElapsedEventArgs e)
        ///   at System.Timers.Timer.MyTimerCallback(Object state)
        /// </summary>
        /// <param name="sender">Pozivajuca instanca</param>
        /// <param name="e">Event arguments</param>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            /// Bez locka trep
            long result = System.Threading.Interlocked.CompareExchange(ref this.syncPoint, 1, 0);
            // Only the thread that moved syncPoint from 0 to 1 blinks; a tick that finds it at 1
            // is dropped instead of queued.
            if (result == 0)
            {
                try
                {
                    BlinkLabel();
                }
                finally 
                {
                    // Cleared in finally so a failing blink still lets later ticks and the stop
                    // loop proceed.
                    this.syncPoint = 0;
                }
            }
        }
    }
}
