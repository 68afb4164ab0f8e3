using System;
using System.Windows.Forms;

namespace DallaNia
{
    static class Program
    {
        /// <summary>
        /// Start of the starter. The till passes its parameters as name=value arguments
        /// (sourceFolder=..., language=..., gjno=...); epStarterConfig.xml beside the exe holds
        /// the rest, and the command line overrides it.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            ParametriSaKonzole parametriSaKonzole = new ParametriSaKonzole(args);
            string imeJezika = parametriSaKonzole.getJezik().getJezik();
            Poruke.setImeJezika(imeJezika);
            PorukeStarter ea = PorukeStarter.getPorukeStarter();

            Config config = new Config(Application.StartupPath);
            if (config.procitajKonfiguraciju() == false)
            {
                Poruke.getPoruke().Greska(ea.porukaNeispravanConfigFajl(imeJezika, config.getPutanjaXML()));
                return;
            }
            string verzijaPos = "";
            if (config.prepakujSaParametrimaSaKonzole(parametriSaKonzole, ref verzijaPos) == false)
            {
                Poruke.getPoruke().Greska(ea.porukaNeispravniKonzolniParametri(imeJezika, String.Join(" ", args)));
                return;
            }
            PriborStarter.TipStartera vrstaStartera = new PriborStarter().nadjiTipStartera(config.getTipStartera().getTip());
            if (vrstaStartera == PriborStarter.TipStartera.NEDEFINISANO)
            {
                Poruke.getPoruke().Greska(ea.porukaNepodrzanTipStartera(imeJezika, config.getTipStartera().getTip()));
                return;
            }

            Application.Run(new GlavnaForma(vrstaStartera, config, parametriSaKonzole, imeJezika, verzijaPos));
        }
    }
}
