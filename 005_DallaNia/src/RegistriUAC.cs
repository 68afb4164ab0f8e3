using System.Windows.Forms;
using Microsoft.Win32;

namespace DallaNia
{
    // klasa održava informacije o komunikaciji sa REGISTRIMA operativnog sistema
    // pre svega o komunikaciji sa UAC-om
    public class RegistriUAC
    {
        // Polja koje čuvaju ključ koji je potrebno podesiti kako bi se omogućilo komuniciranje
        // dva procesa različitih nivoa integriteta.
        private string keySystem = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";
        private string keySystemAudit = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System\Audit";
        private string keySystemUipi = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System\UIPI";
        private string keySystemUipiClipboard = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System\UIPI\Clipboard";
        private string keySystemUipiClipboardExceptionFormats = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System\UIPI\Clipboard\ExceptionFormats";

        private string keyProba = "Proba1";

        public RegistriUAC()
        { 
        }
        /// <summary>
        /// Opens Policies\System under HKLM for writing and creates the subkey named by keyProba
        /// under it. The caller owns the returned key and should close it.
        /// </summary>
        public RegistryKey napraviPotkljuceve()
        {
            // Write access to this HKLM key normally needs an elevated process. Without it,
            // OpenSubKey throws a SecurityException.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(keySystem, true);
            if (key == null)
            {
                MessageBox.Show("Kljuc je NULL");
                return null;
            }
            // CreateSubKey also opens the subkey if it already exists, so repeated calls do not
            // fail.
            RegistryKey key1 = key.CreateSubKey(keyProba);
            return key1;
        }
    }
}
