/*
 * Restarts the running application and reports whether an owner form has a visible owned form.
 * RestartApp does nothing while a debugger is attached; otherwise it launches RestarterSCO.exe
 * from the startup folder with this process's id as its only argument, then kills this process.
 * OwnerHasActiveForms returns true whenever there is no idle manager context.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace Albeno.Pos.SCO
{
    internal class ApplicationManager
    {

        internal static void RestartApp(UI.Forms.Master owner)
        {
            if (!Debugger.IsAttached)
            {
                if (Logger.Log.IsDebugEnabled) { Logger.Log.DebugFormat("RestartApp..." + Application.StartupPath + "\\RestarterSCO.exe"); }
                try
                {
                    // The id is taken once, so the same value is handed to the restarter and then
                    // used to find and kill this process.
                    int idProcesa = Process.GetCurrentProcess().Id;

                    // pokretanje restartera u pozadini
                    owner.Invoke(
                        (MethodInvoker)(() =>
                        {
                            Process.Start(
                                new ProcessStartInfo
                                {
                                    FileName = Application.StartupPath + "\\RestarterSCO.exe",
                                    Arguments = idProcesa.ToString()
                                });
                        })
                        );

                    // zatvaranje aplikacije
                    Process p = Process.GetProcessById(idProcesa);
                    // Kill ends the process at once, without closing forms. Any exception in the
                    // block is swallowed, so if the start fails, the kill is never reached.
                    p.Kill();
                }
                catch { }
            }
        }

        internal static bool OwnerHasActiveForms(Form owner)
        {
            if (IdleManagerContext.Current == null || IdleManagerContext.Current is NoIdleManager)
            {
                return true;
            }
            // Only visible forms whose Owner is exactly this owner count; the owner itself is
            // excluded.
            return Application.OpenForms.Cast<Form>().Any(f => f != owner && f.Owner == owner && f.Visible);
        }

    }
}
