using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections;
using OpstiPribor;

namespace DallaNia
{
  public class ObaranjeProcesa
  {
    private string imeProcesa;

    public ObaranjeProcesa(string imeProcesa)
    {
      this.imeProcesa = imeProcesa;
    }

    /// <summary>
    /// Metod koji obavlja glavnu delatnost klase, obavljanje naredbe o obaranju procesa.
    /// </summary>
    /// <param name="nadjenMakarJedanProces">(ref): bool: postavlja se na true ako je nađen makar jedan proces zadatog imena</param>
    /// <returns>true: procesi su uspešno srušeni
    /// false: nije uspelo</returns>
    public bool oboriProces(ref bool nadjenMakarJedanProces)
    {
      ArrayList procesi = new ArrayList();

      Process[] myProcesses = Process.GetProcesses(".");
      foreach (Process myProcess in myProcesses)
      {
        // Process names here lack the ".exe" extension and are compared exactly, including case.
        if (myProcess.ProcessName.CompareTo(imeProcesa) == 0)
        {
          // The flag is only ever set to true, so the caller must start it at false.
          nadjenMakarJedanProces = true;
          procesi.Add(myProcess);
        }
      }

      bool imaProblemaObaranjaStartera = false;
      if(nadjenMakarJedanProces)
      {
        // A failed kill does not stop the loop: the remaining processes are still tried and the
        // method returns false. With no match it returns true.
        for (int brojač = procesi.Count - 1; brojač >= 0; brojač--)
        {
          Process procesIzAša = (Process)procesi[brojač];
          try
          {
            procesIzAša.Kill();
          }
          catch
          {
            imaProblemaObaranjaStartera = true;
          }
        }
      }

      if (imaProblemaObaranjaStartera)
      {
        return false;
      }
      else
      {
        return true;
      }
    }
  }
}
