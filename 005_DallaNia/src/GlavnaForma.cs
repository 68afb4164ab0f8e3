using System;
using System.Drawing;
using System.Windows.Forms;
using OpstiPribor;

namespace DallaNia
{
    /// <summary>
    /// Main window of the starter: the log box that LogFajlUpisPrikaz mirrors the log into and the
    /// progress bar that ProgresBarPodrska moves. The whole update runs from the Shown event.
    /// </summary>
    public class GlavnaForma : Form
    {
        private TextBox tbLog;
        private ProgressBar pbInstaliranje;
        private GlavnaFormaMetode glavnaFormaMetode;

        public GlavnaForma(PriborStarter.TipStartera vrstaStartera, Config config, ParametriSaKonzole parametriSaKonzole,
                           string imeJezika, string verzijaPos)
        {
            InitializeComponent();
            Text = PorukeStarter.getPorukeStarter().porukaZaKasirku(imeJezika);
            ProgresBarPodrska.pbInstaliranjeStatic = pbInstaliranje;

            string putanjaLogFajla = Application.StartupPath + "\\" + GlobalneStatickeKonstante.imeLogFajlaStarter;
            LogFajlUpisPrikaz logFajlUpisPrikaz = new LogFajlUpisPrikaz(putanjaLogFajla, tbLog, imeJezika);
            glavnaFormaMetode = new GlavnaFormaMetode(vrstaStartera, logFajlUpisPrikaz, config, parametriSaKonzole, imeJezika,
                GlobalneStatickeKonstante.zadrskaPorukeStarter, GlobalneStatickeKonstante.umnozakCekanjeStarter,
                GlobalneStatickeKonstante.cekanjeDaSeInstaliraStarter, GlobalneStatickeKonstante.cekanjeDaSeInstaliraStarterStr,
                GlobalneStatickeKonstante.proredStarter, verzijaPos);
        }

        private void InitializeComponent()
        {
            tbLog = new TextBox();
            pbInstaliranje = new ProgressBar();
            SuspendLayout();

            tbLog.Multiline = true;
            tbLog.ReadOnly = true;
            tbLog.ScrollBars = ScrollBars.Vertical;
            tbLog.Location = new Point(12, 12);
            tbLog.Size = new Size(660, 360);

            pbInstaliranje.Location = new Point(12, 384);
            pbInstaliranje.Size = new Size(660, 23);
            pbInstaliranje.Minimum = ProgresBarPodrska.barStart;
            pbInstaliranje.Maximum = ProgresBarPodrska.barMaksimum;
            pbInstaliranje.Step = ProgresBarPodrska.barKorak;

            ClientSize = new Size(684, 419);
            Controls.Add(tbLog);
            Controls.Add(pbInstaliranje);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackgroundImage = Properties.Resources.Logo;
            BackgroundImageLayout = ImageLayout.None;
            Shown += new EventHandler(GlavnaForma_Shown);
            ResumeLayout(false);
            PerformLayout();
        }

        private void GlavnaForma_Shown(object sender, EventArgs e)
        {
            glavnaFormaMetode.GlavnaForma_Shown(GlobalneStatickeKonstante.brojPokusajaObaranjaPosStarter);
        }
    }
}
