using System;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Forms;
using OpstiPribor;

namespace DallaNia
{
    public class RegistryAccessories
    {
        // polja
        const string regExec = "regedit";
        const int maxVremeZaPromenuRegistara = 60000;

        public RegistryAccessories()
        {
        }
        // (1) promena registara novim nalogom
        // obracanje MSI instalaciji: instaliranje kao DRUGI nalog
        public bool InstaliratiMsiDrugiNalog(string putanjaPuna,
                                string juzer, string sifra, string domen)
        {
            // Imports the .reg file at putanjaPuna with regedit under the given account. Returns
            // false on any exception or if regedit runs too long, otherwise true. Regedit's exit
            // code is not read.
            try
            {
                Process startRegApp = new Process();
                // postavljanje registry procesa
                startRegApp.StartInfo.FileName = regExec;
                startRegApp.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                startRegApp.StartInfo.CreateNoWindow = false;
                // nalog za pokretanje
                // ovo bi trebalo da omoguci da recimo instalater
                // uradi cak i ono sto ne bi trebalo da moze da radi
                // koristciki iste identitete kao pos standard
                startRegApp.StartInfo.UserName = juzer;
                DranoTo security = DranoTo.getDranoTo();
                // Password takes a SecureString, so EnkodirajSifru must return one.
                startRegApp.StartInfo.Password = security.EnkodirajSifru(sifra);

                MessageBox.Show("A2 = " + juzer);
                MessageBox.Show("A2.1 = ****");
                
                // domen must not be null, because Length would throw and the method would return
                // false. An empty domain leaves Domain unset.
                if (domen.Length > 0)
                {
                    startRegApp.StartInfo.Domain = domen;
                }
                // program registara
                string prosledi = "/s \"" + putanjaPuna + "\"";
                // /s imports without regedit's confirmation prompt. The quotes keep a path with
                // spaces as one argument.
                startRegApp.StartInfo.Arguments = prosledi;
                // Starting under another UserName requires UseShellExecute to be false, otherwise
                // Start throws.
                startRegApp.StartInfo.UseShellExecute = false;
                // pokretanje procesa za promenu registara
                startRegApp.Start();
                // 60000 ms is one minute. After that the process is killed and the import counts
                // as failed.
                if (!startRegApp.WaitForExit(maxVremeZaPromenuRegistara))
                {
                    MessageBox.Show("A1");
                    startRegApp.Kill();
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("A222");
                MessageBox.Show(e.Message);
                return false;
            }
            return true;
        }
    }
}
