/*
 * Keeps process-wide SCO settings in static fields, written through SetValue methods and read
 * through properties, and adds helpers that depend on them. Because the fields are static, a value
 * set once is seen by every later caller until it is set again. So InputBufferRemoveSpaces and
 * ExcludeStaticItemInScoModeBool act differently before and after SetValueSCO(true). The other
 * helpers compute a Luhn check digit, close a form named "Wait", and check automatic update
 * settings before an MSI installer is used.
 */
using System;

using System.IO;
using System.Linq;
using System.Windows.Forms;
using Albeno.Pos.Hosts;

using Albeno.Pos.Devices;

using System.Data;
using System.Net.NetworkInformation;
using Albeno.Pos.SCO;
using System.Timers;
using System.ServiceProcess;

namespace Albeno.Pos
{
    namespace SCO
    {
        public static class Configuration
        {
            /// <summary>
            /// Selects the checks AutomaticUpdateConfigurationChecker runs: None skips all of them,
            /// PosVersionUpdateOnly needs only the destination folder, and FullUpdate needs both
            /// folders.
            /// </summary>
            public enum AutomaticUpdateType
            {
                None,
                FullUpdate,
                PosVersionUpdateOnly
            };

            /// <summary>
            /// False until SetValueSCO is called, so code that reads JE_SCO before then sees normal
            /// mode.
            /// </summary>
            private static bool jeSCO = false;
            public static void SetValueSCO(bool isSCO) { jeSCO = isSCO; }
            public static bool JE_SCO { get { return jeSCO; } }



            private static bool disableReceiptRecovery = false;
            /// <summary>
            /// Independent of disableReceiptRecovery: it changes only through the
            /// DisableReceiptRecoveryManualy property, and SetValueReceiptRecovery leaves it alone.
            /// </summary>
            private static bool disableReceiptRecoveryManualy = false;
            public static void SetValueReceiptRecovery(bool _disableReceiptRecovery) { disableReceiptRecovery = _disableReceiptRecovery; }
            public static bool DisableReceiptRecovery { get { return disableReceiptRecovery; } }




            static private bool backOfficeExists = true;
            public static void SetValueBackOfficeExists(bool _backOfficeExists) { backOfficeExists = _backOfficeExists; }
            public static bool BackOfficeExists { get { return backOfficeExists; } }

            public static bool DisableReceiptRecoveryManualy { get { return disableReceiptRecoveryManualy; } set { disableReceiptRecoveryManualy = value; } }

            /// <summary>
            /// Returns the Luhn check digit for a digit string by trying candidates 0 to 9 and
            /// keeping the first that makes the weighted sum a multiple of ten. Example: for
            /// "7992739871" the candidate 3 gives a sum of 70, so 3 is returned. An empty buffer
            /// gives 0.
            /// </summary>
            public static int PromoLuhner(string buffer)
            {
                int checkDigit = 0;
                for (int i = 0; i < 10; i++)
                {
                    string barcode = buffer + i.ToString();
                    char[] bcChars = barcode.ToCharArray();
                    int sum = 0;
                    int number = 0;
                    bool flip = false;
                    // Starts at the rightmost character, which is the appended candidate, so the
                    // candidate has weight 1 and every second digit to its left is doubled.
                    for (int c = bcChars.Length; c > 0; c--)
                    {
                        number = (bcChars[c - 1] - 48) * (flip ? 2 : 1);
                        // Adds the digit sum of the product, so a doubled 9 (18) counts as 1 + 8 =
                        // 9.
                        sum += number / 10 + number % 10;
                        flip = !flip;
                    }
                    if ((sum % 10) == 0)
                    {
                        checkDigit = i;
                        break;
                    }
                }
                return checkDigit;
            }


            /// <summary>
            /// In SCO mode UnconditionalServerWorkRegistrationCheck is reported as false; every
            /// other item, and every item outside SCO mode, keeps originalValue.
            /// </summary>
            internal static bool ExcludeStaticItemInScoModeBool(StaticItemType staticItem, bool originalValue)
            {
                if (Albeno.Pos.SCO.Configuration.JE_SCO && staticItem == StaticItemType.UnconditionalServerWorkRegistrationCheck)
                {
                    return false;
                }

                return originalValue;
            }

            /// <summary>
            /// Closes the open form named "Wait" if there is one; any exception from the lookup or
            /// from Close is swallowed, so the caller carries on either way.
            /// </summary>
            internal static void CloseWaitWindowsIfAny()
            {
                try
                {
                    Form f = Application.OpenForms["Wait"];
                    if (f != null)
                    { f.Close(); }
                }
                catch { }
            }

            /// <summary>
            /// Returns null when no update is configured or the settings pass, otherwise an Errors
            /// with the first problem found. The order is: folders for the chosen type, then the
            /// installer file, then its ProductVersion, then that this version is not older than
            /// currentVersion.
            /// </summary>
            internal static Errors AutomaticUpdateConfigurationChecker(AutomaticUpdateType automaticUpdateType, string sourceFolder, string destinationfolder, string pathOfMsiInstaller, string currentVersion)
            {

                if (automaticUpdateType == AutomaticUpdateType.None)
                {
                    return null;
                }

                if (automaticUpdateType == AutomaticUpdateType.PosVersionUpdateOnly)
                {
                    if (destinationfolder == string.Empty)
                    {
                        return new Errors("Nije podešena statična stavka [4140] - destination folder. Automatska instalacija kase nije moguća.");
                    }

                    if (!System.IO.Directory.Exists(destinationfolder))
                    {
                        return new Errors("Ne postoji folder iz konfiguracije statične stavke [4140]. Automatska instalacija kase nije moguća.");
                    }

                }

                if (automaticUpdateType == AutomaticUpdateType.FullUpdate)
                {
                    if ((sourceFolder == string.Empty) || (destinationfolder == string.Empty))
                    {
                        return new Errors("Proverite podešavanja statičnih stavki [4139/4140] - source, destination folder. Automatska instalacija kase nije moguća.");
                    }

                    if (!System.IO.Directory.Exists(sourceFolder))
                    {
                        return new Errors("Ne postoji folder iz konfiguracije statične stavke [4139]. Automatska instalacija kase nije moguća.");
                    }

                    if (!System.IO.Directory.Exists(destinationfolder))
                    {
                        return new Errors("Ne postoji folder iz konfiguracije statične stavke [4140]. Automatska instalacija kase nije moguća.");
                    }

                }

                if (!System.IO.File.Exists(pathOfMsiInstaller))
                {
                    return new Errors("Ne postoji instalacioni fajl na lokaciji: " + pathOfMsiInstaller + ". Automatska instalacija kase nije moguća.");
                }

                string newVerison = string.Empty;
                try
                {
                    newVerison = PropertyTable.Get(pathOfMsiInstaller, "ProductVersion");
                }
                catch (Exception)
                {

                    return new Errors("Nije moguće utvrditi verziju nove istalacije kase. Proverite putanju " + pathOfMsiInstaller + ". Automatska instalacija kase nije moguća.");
                }

                Version parsedNewVersion;
                Version parsedCurrentVersion;
                // Compares as System.Version when both strings parse, so "1.10.0" counts as newer
                // than "1.9.0". If either fails, string comparison is used, where "1.10.0" sorts
                // first. Equal versions pass.
                bool isOlder = (Version.TryParse(newVerison, out parsedNewVersion) && Version.TryParse(currentVersion, out parsedCurrentVersion))
                    ? parsedNewVersion < parsedCurrentVersion
                    : newVerison.CompareTo(currentVersion) == -1;
                if (isOlder)
                {
                    return new Errors("Verzija za automatsku instalaciju kase " + newVerison + " starija od trenutne verzije kase " + currentVersion + ". Automatska instalacija kase nije moguća.");
                }

                return null;
            }

            /// <summary>
            /// In SCO mode removes every whitespace character, so " 123 45 " becomes "12345";
            /// outside SCO mode the buffer comes back unchanged.
            /// </summary>
            internal static string InputBufferRemoveSpaces(string buffer)
            {
                if (jeSCO)
                {
                    return new string(buffer.Where(c => !Char.IsWhiteSpace(c)).ToArray());
                }
                else
                {
                    return buffer;
                }
            }
        }
    }
}
