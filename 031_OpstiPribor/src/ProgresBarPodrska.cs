/*
 * Moves a shared WinForms progress bar held in pbInstaliranjeStatic between 0 and 100 through one
 * lazily created instance. pomeriStandardno adds 2 at once; pomeriNestandardno starts a timer that
 * adds 2 every 15000 ms until a 50-unit budget is used, and zaustaviNestandardno then adds
 * whatever part of that budget the timer did not reach. Every method does nothing while the bar is
 * null.
 */
namespace OpstiPribor
{
    public class ProgresBarPodrska
    {
        public static bool tajmerJePokrenut = false;
        private System.Timers.Timer timer;

        private static ProgresBarPodrska instanca = null;
        public static System.Windows.Forms.ProgressBar pbInstaliranjeStatic = null;

        public static readonly int barStart = 0;
        public static readonly int barMaksimum = 100;
        public static readonly int barKorak = 1;

        private int aktuelnaPozicija;
        private int nestandardnoPomereno;

        private readonly int standardnoPomeranje = 2;
        private readonly int nestandardnoPomeranje = 50;
        private readonly int nestandardnoPomeranjeKorak = 2;
        /// <summary>
        /// Milliseconds between timer ticks.
        /// </summary>
        private readonly int nestandardnoPomeranjeInterval =
            15000;
        private ProgresBarPodrska()
        {
            timer = new System.Timers.Timer();
            timer.Elapsed += new System.Timers.ElapsedEventHandler(OnNestandardnoPomeranje);
        }
        /// <summary>
        /// Tick handler: stops the timer once another step would exceed the 50-unit budget, so at
        /// most 25 ticks of 2 are added per run; the position is capped at 100.
        /// </summary>
        private void OnNestandardnoPomeranje(object sender, System.EventArgs e)
        {
            if (pbInstaliranjeStatic != null)
            {
                if ((nestandardnoPomereno + nestandardnoPomeranjeKorak) > nestandardnoPomeranje)
                {
                    timer.Stop();
                    timer.Enabled = false;
                    tajmerJePokrenut = false;
                    return;
                }
                nestandardnoPomereno = nestandardnoPomereno + nestandardnoPomeranjeKorak;
                if ((aktuelnaPozicija + nestandardnoPomeranjeKorak) > barMaksimum)
                {
                    aktuelnaPozicija = barMaksimum;
                }
                else
                {
                    aktuelnaPozicija += nestandardnoPomeranjeKorak;
                }
                pbInstaliranjeStatic.Value = aktuelnaPozicija;
            }
        }

        public static ProgresBarPodrska GetProgresBarPodrska()
        {
            if (instanca == null)
            {
                instanca = new ProgresBarPodrska();
            }

            return instanca;
        }
        public void pomeriStandardno()
        {
            if (pbInstaliranjeStatic != null)
            {
                if ((aktuelnaPozicija + standardnoPomeranje) > barMaksimum)
                {
                    aktuelnaPozicija = barMaksimum;
                }
                else
                {
                    aktuelnaPozicija += standardnoPomeranje;
                }

                pbInstaliranjeStatic.Value = aktuelnaPozicija;
            }
        }
        public void pomeriNestandardno()
        {
            if (pbInstaliranjeStatic != null)
            {
                timer.Interval = nestandardnoPomeranjeInterval;
                // Makes the timer raise Elapsed on the bar's UI thread, so setting Value in the
                // handler does not touch the control from a pool thread.
                timer.SynchronizingObject = pbInstaliranjeStatic;
                timer.Enabled = true;
                timer.Start();
                tajmerJePokrenut = true;
            }
        }

        public void zaustaviNestandardno()
        {
            if (pbInstaliranjeStatic != null)
            {
                timer.Stop();
                timer.Enabled = false;
                tajmerJePokrenut = false;
                // Adds the unused budget so, without the cap or other moves, the bar ends 50 above
                // where the run began however many ticks fired: from 30 with 3 ticks done (36), it
                // adds 44 and reaches 80.
                aktuelnaPozicija = aktuelnaPozicija +
                    (nestandardnoPomeranje - nestandardnoPomereno);
                if (aktuelnaPozicija > barMaksimum)
                {
                    aktuelnaPozicija = barMaksimum;
                }
                pbInstaliranjeStatic.Value = aktuelnaPozicija;
                // Reset so the next run gets the full budget.
                nestandardnoPomereno = 0;
            }
        }

        public void pomeriDoKraja()
        {
            if (pbInstaliranjeStatic != null)
            {
                aktuelnaPozicija = barMaksimum;

                pbInstaliranjeStatic.Value = aktuelnaPozicija;
            }
        }
    }
}
