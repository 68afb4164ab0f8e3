using System;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Modal dialog koji prikazuje odbrojavanje sekundi dok traje neaktivnost.
    /// Prikazuje labelu sa porukom i dugme za nastavak.
    /// Ako istekne zadani broj sekundi bez interakcije, automatski se zatvara.
    /// </summary>
    public class CountdownDialog : Form
    {
        private Label lblMessage;
        private Button btnContinue;
        private Timer _timer;
        private int _secondsRemaining;

        public bool UserWantsToContinue { get; private set; }

        /// <param name="seconds">Početna vrednost brojača u sekundama (npr. 20).</param>
        public CountdownDialog(int seconds)
        {
            Width  = 480;
            Height = 320;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Upozorenje o neaktivnosti u formi";
            FormBorderStyle = FormBorderStyle.None;

            // 1) Label za poruku
            lblMessage = new Label();
            lblMessage.Dock = DockStyle.Top;
            lblMessage.Height = 200;
            lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            lblMessage.Font = Fonts.Bold14;
            lblMessage.BackColor = Colors.Orange;
            this.Controls.Add(lblMessage);

            // 2) Dugme
            btnContinue = new Button();
            btnContinue.Text = "NASTAVITI SA RADOM?";
            btnContinue.Dock = DockStyle.Bottom;
            btnContinue.Height = 45;
            btnContinue.Click += BtnContinue_Click;
            btnContinue.BackColor = Colors.Yellow;
            this.Controls.Add(btnContinue);

            // 3) Postavi početnu vrednost brojača
            _secondsRemaining = seconds;

            // 4) Ispiši početnu poruku
            UpdateMessage();

            // 5) Inicijalizuj Timer
            _timer = new Timer();
            // A tick fires about once a second, so the dialog stays open for roughly the given
            // number of seconds. A starting value of 0 or less still waits one full tick before it
            // closes.
            _timer.Interval = 1000;
            _timer.Tick += Timer_Tick;
            
        }

        private void BtnContinue_Click(object sender, EventArgs e)
        {
            // Kad voditelj klikne "Nastavi sa radom",
            // zaustavljamo timer i zatvaramo Dialog sa DialogResult = OK.
            UserWantsToContinue = true;
            _timer.Stop();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Svake sekunde smanjimo brojač za 1
            _secondsRemaining--;

            // Ako se brojač iscrpi, timer zaustavljamo i zatvaramo Dialog sa DialogResult = Cancel
            if (_secondsRemaining <= 0)
            {
                _timer.Stop();
                // Closing on timeout sets Cancel, which the caller reads as the sale being
                // abandoned. Only the button sets OK.
                UserWantsToContinue = false;
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else
            {
                // Inače, ažuriramo prikaz poruke
                UpdateMessage();
            }
        }

        private void UpdateMessage()
        {
            var postfix = " sekundi.";
            // Chooses the Serbian plural form: 1 gives "sekundu", 2 to 4 give "sekunde", and
            // everything else, including 0 and 21, gives "sekundi".
            if (_secondsRemaining == 1)
            {
                postfix = " sekundu.";
            }            
            if (_secondsRemaining == 4 || _secondsRemaining == 3 || _secondsRemaining == 2)
            {
                postfix = " sekunde.";
            }                    
            lblMessage.Text = "Transakcija će biti prekinuta zbog neaktivnosti za " + _secondsRemaining + postfix;
        }

        /// <summary>
        /// The timer starts here instead of in the constructor, so no seconds pass before the
        /// dialog is visible.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Kad se Form prikaže, pokrećemo timer,
            // tako da odbrojavanje tek sad počne
            _timer.Start();
        }

    }
}
