using System;
using System.Diagnostics;
using System.Windows.Forms;
using OpstiPribor;

namespace DallaNia
{
  public class MsiInstaliranje
  {
    private const string msiexec = "msiexec";
    private const int maxVremeZaInstalacijuMSI = 600000;//10 minuta

    public MsiInstaliranje()
    {
    }

    /// <summary>
    /// Metoda koja instalira MSI paket pod zadatim nalogom.
    /// </summary>
    /// <param name="putanjaPuna"></param>
    /// <param name="juzer"></param>
    /// <param name="sifra"></param>
    /// <param name="domen"></param>
    /// <returns></returns>
    public bool InstaliratiMsiDrugiNalog(string putanjaPuna, string juzer, string sifra, string domen)
    {
      // The quotes keep a path with spaces as one argument. /passive shows progress without
      // prompts, and /norestart prevents a reboot.
      String args = "/i \"" + putanjaPuna + "\" /passive /norestart";

      try
      {
        Process installer = new Process();
        installer.StartInfo.FileName = msiexec;
        installer.StartInfo.Arguments = args;
        installer.StartInfo.UserName = juzer;
        DranoTo dranoTo = DranoTo.getDranoTo();
        installer.StartInfo.Password = dranoTo.EnkodirajSifru(sifra);
        if (domen.Length > 0)
        {
          installer.StartInfo.Domain = domen;
        }
        // This is required when UserName is set; with shell execute on, Start throws.
        installer.StartInfo.UseShellExecute = false;
        installer.Start();
        // A process that exits in time counts as success only if msiexec reports success
        // (0, or 3010 when a reboot is required). On timeout it is killed and false is returned.
        if (!installer.WaitForExit(maxVremeZaInstalacijuMSI))
        {
          installer.Kill();
          return false;
        }
        if (installer.ExitCode != 0 && installer.ExitCode != 3010)
        {
          return false;
        }
      }
      catch
      {
        return false;
      }

      return true;
    }
  }
}
