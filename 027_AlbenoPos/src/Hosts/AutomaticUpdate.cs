/*
 * Decides at POS start-up whether to launch an external updater, and if so starts it.
 * EpAutomaticPosUpdate.AutomaticUpdate reads the department's update mode from the back-office
 * server and a local pos.starter flag. It then resolves the source and destination folders and the
 * installer path, runs a prerequisite check, and compares the installer's ProductVersion with the
 * running application's version. Only when the installer is newer does it start DallaNia.exe, with
 * DallaNiaConfiguration supplying two of its arguments. When the method runs to its end without
 * launching anything or returning early, it writes pos.starter back to 1 and returns true.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Gui = Albeno.Pos.UI;

namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// Derives the two server addresses the updater needs from the POS configuration once, at
    /// construction; both are read-only afterwards.
    /// </summary>
    internal class DallaNiaConfiguration : IDallaNiaConfiguration
    {
        private string instancebo = string.Empty;

        private string destinationComputerName = string.Empty;

        internal DallaNiaConfiguration(Configuration.IPosConfiguration posConfiguration)
        {
            // Prefers the EpSignal address when an EpSignal section exists, otherwise uses the
            // configured server instance name. Server must be non-null either way, because the
            // next assignment reads it unconditionally.
            this.instancebo = posConfiguration.EpSignal != null ? posConfiguration.EpSignal.Ip_Adresa : posConfiguration.Server.InstanceName;

            // The agent address becomes the updater's destinationComputerName argument.
            this.destinationComputerName = posConfiguration.Server.AgentIp;
        }

        public string InstanceBO
        {
            get
            {
                return instancebo;
            }
        }
        public string DestinationComputerName
        {
            get
            {
                return destinationComputerName;
            }
        }
    }

    /// <summary>
    /// Keeps what AutomaticUpdate needs between construction and the call. The host supplies the
    /// connection string, static items and POS number, and the configuration supplies the server
    /// and local starter settings. departmentId keys both the department-level query and the log
    /// entries.
    /// </summary>
    internal class EpAutomaticPosUpdate :IEpAutomaticPosUpdate
    {
        //constructor parameters
        private Host host;
        private Albeno.Pos.Configuration.IPosConfiguration posConfiguration;
        private int departmentId;

        internal EpAutomaticPosUpdate(Host host,Albeno.Pos.Configuration.IPosConfiguration posConfiguration, int departmentId)
            {
                this.host = host;
                this.posConfiguration = posConfiguration;
                this.departmentId = departmentId;
            }

        #region public bool AutomaticUpdate(IWin32Window owner)
        /// <summary>
        /// zove se na pos load-u
        /// </summary>
        public bool AutomaticUpdate(IWin32Window owner)
            {

                #region automatic update FROM DEPARTMENT CONFIGURATION

                // Returns false when an updater process was started or a step failed with an error
                // shown to the user. Returns true when nothing was launched, including when the
                // prerequisite check rejects the update.
                string commandExec = string.Empty;
                object queryResult;

                // Parsed only to extract DataSource. That addresses the local database for the
                // pos.starter read and write, and is also passed as the updater's instance
                // argument.
                SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                sqlConnectionStringBuilder.ConnectionString = host.ConnectionString;

                // With a debugger attached the whole update check is skipped, but execution still
                // reaches the final step that sets pos.starter to 1 and returns true.
                if (!System.Diagnostics.Debugger.IsAttached)
                    {
                        // Asks the back-office server for the department's update mode, with
                        // departmentId concatenated into the query text. The result is read below
                        // as "1" full update, "2" version-only update, and anything else none.
                        commandExec = "select hubie.[dbo].[fn_GetOrgJedinicaPodatak] (1, " + departmentId.ToString() + ", 4138)";
                        queryResult = Sql.VratiPodatakExecuteText(commandExec, posConfiguration.Server);
                        Albeno.Pos.Logger.Log.Info("Getting info for department configuration (regarding automatic update).");

                        string autoUpdateSourceFolder = host.StaticItems[StaticItemType.AutomaticUpdateSourceFolder].Value;
                        string autoUpdateDestinationFolder = host.StaticItems[StaticItemType.AutomaticUpdateDestinationFolder].Value;
                        string enableDataBaseUpdateWhenAutomaticUpdate;
                        try
                            {
                                // Normalises the flag to exactly "1" or "0": any other stored
                                // value, or an exception from the lookup, gives "0". It is passed
                                // unchanged as the abdejtujeSeBaza argument.
                                enableDataBaseUpdateWhenAutomaticUpdate = host.StaticItems[StaticItemType.EnableDataBaseUpdateWhenAutomaticUpdate].Value == "1" ? "1" : "0";
                            }
                        catch
                            {
                                enableDataBaseUpdateWhenAutomaticUpdate = "0";
                            }

                        // Starts at None, so an unrecognised value or a failure in the check below
                        // means no update runs.
                        Albeno.Pos.SCO.Configuration.AutomaticUpdateType automaticUpdateType = Albeno.Pos.SCO.Configuration.AutomaticUpdateType.None;
                        try
                            {
                                // A null query result throws on ToString and is swallowed, leaving
                                // the mode at None. Trimming lets " 1 " count as "1".
                                if (queryResult.ToString().Trim() == "1")
                                    {
                                        automaticUpdateType = Albeno.Pos.SCO.Configuration.AutomaticUpdateType.FullUpdate;
                                    }
                                else if (queryResult.ToString().Trim() == "2")
                                    {
                                        automaticUpdateType = Albeno.Pos.SCO.Configuration.AutomaticUpdateType.PosVersionUpdateOnly;
                                    }
                            }
                        catch
                            {
                                // do nothing
                            }

                        //proveri da li je pos.starter==1
                        bool allowAutomaticUpdate = true;
                        // A stored pos.starter of exactly "1" allows the update, and any other
                        // value blocks it. A failed query or a null result allows it through the
                        // catch. This method does not rewrite the flag on any path that launches
                        // the updater or returns early.
                        try
                        {
                            commandExec = "select Vrednost from hubie_pos.dbo.pos_SistemskaKonfiguracija where Tip = 1 and Naziv = 'pos.starter'";
                            queryResult = Sql.VratiPodatakExecuteText(commandExec, sqlConnectionStringBuilder.DataSource.ToString(), "sql");
                            Albeno.Pos.Logger.Log.Info("Getting info for POS configuration - pos.starter parameter (if automatic update is repeated after unsuccessful upgrade).");

                            allowAutomaticUpdate = (queryResult.ToString().Trim() == "1");
                        }
                        catch
                        {
                            allowAutomaticUpdate = true;
                        }

                        if (automaticUpdateType != Albeno.Pos.SCO.Configuration.AutomaticUpdateType.None)
                        {
                            if (allowAutomaticUpdate)
                            {
                                //apply localPathStarter to destination folder
                                string localPathStarter = string.Empty;
                                // A non-blank LocalPathStarter path overrides the destination
                                // folder taken from the static items. A null configuration chain
                                // or a blank path keeps the static item value.
                                try { localPathStarter = this.posConfiguration.LocalPathStarter.Path.Trim(); }
                                catch { localPathStarter = string.Empty; }
                                if (localPathStarter.Length > 0) { autoUpdateDestinationFolder = localPathStarter; }

                                //get source Update folder
                                try
                                {
                                    // Only the full update needs the trailing backslash, because
                                    // the installer's relative path is appended directly to this
                                    // folder.
                                    if (automaticUpdateType == Albeno.Pos.SCO.Configuration.AutomaticUpdateType.FullUpdate)
                                    {
                                        if (!autoUpdateSourceFolder.EndsWith(@"\"))
                                        {
                                            autoUpdateSourceFolder = autoUpdateSourceFolder + @"\";
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    Albeno.Pos.Logger.Log.Fatal("Automatic update (1)", ex);
                                    MessageBox.Show(ex.Message);
                                    return false;
                                }

                                string productVersion = string.Empty;
                                string fileInstall = string.Empty;

                                //get appsetting installedversion
                                try
                                {
                                    // The running application's version, compared against the
                                    // installer's ProductVersion further down and passed to the
                                    // prerequisite check.
                                    productVersion = System.Windows.Forms.Application.ProductVersion;
                                }
                                catch (Exception ex)
                                {
                                    Albeno.Pos.Logger.Log.Fatal("Automatic update (2)", ex);
                                    MessageBox.Show(ex.Message);
                                    return false;
                                }

                                //get FileName MSI with path
                                try
                                {
                                    fileInstall = "install\\Pos\\Install.msi";
                                }
                                catch (Exception ex)
                                {
                                    Albeno.Pos.Logger.Log.Fatal("Automatic update (3)", ex);
                                    MessageBox.Show(ex.Message);
                                    return false;
                                }

                                //get MSI ProductVersion
                                string msiProductVersion = string.Empty;

                                //get source full path
                                string sourceFullPath = string.Empty;
                                try
                                {
                                    sourceFullPath = autoUpdateSourceFolder + fileInstall;

                                    if (automaticUpdateType == Albeno.Pos.SCO.Configuration.AutomaticUpdateType.PosVersionUpdateOnly)
                                    {
                                        fileInstall = @"\Install.msi";
                                        sourceFullPath = autoUpdateDestinationFolder + fileInstall;
                                    }

                                }
                                catch (Exception ex)
                                {
                                    Albeno.Pos.Logger.Log.Fatal("Automatic update (4)", ex);
                                    MessageBox.Show(ex.Message);
                                    return false;
                                }

                                //performe AutomaticUpdate prerequisites
                                Errors errorAutomaticUpdateConfigurationChecker = Albeno.Pos.SCO.Configuration.AutomaticUpdateConfigurationChecker(automaticUpdateType, autoUpdateSourceFolder, autoUpdateDestinationFolder, sourceFullPath, productVersion);
                                // A non-null result from the prerequisite check aborts the update.
                                // The failure is recorded through Host.AutomaticUpdateLogger with
                                // status AUTO-INSTALL-ON-POS-ERROR, shown to the user and logged,
                                // and the method returns true. A non-null Errors from the logger
                                // itself triggers a second message.
                                if (errorAutomaticUpdateConfigurationChecker != null)
                                {
                                    //log
                                    Errors error;
                                    error = Host.AutomaticUpdateLogger(productVersion, this.departmentId, this.host.PosNumber, "AUTO-INSTALL-ON-POS-ERROR", errorAutomaticUpdateConfigurationChecker.Message, host.ConnectionString);

                                    //message alert and exit method
                                    Gui.Forms.MessageAlert.Show(owner, errorAutomaticUpdateConfigurationChecker.Message + "\n\nNASTAVLJATE RAD SA POSTOJEĆOM VERZIJOM KASE", System.Drawing.Color.Black, System.Drawing.SystemColors.Control, System.Drawing.Color.FromArgb(195, 194, 184), System.Drawing.Color.FromArgb(255, 255, 100), Albeno.Pos.UI.Graphics.Fonts.Bold10);
                                    Albeno.Pos.Logger.Log.Info("[AUTO-INSTALL-ON-POS-ERROR]" + errorAutomaticUpdateConfigurationChecker.Message);
                                    if (error != null)
                                    {
                                        Gui.Forms.Message.Show(owner, Gui.Strings.List[0], "Greška upisa loga u bazu #pos_UpdateKaseLogZaglavlje/Stavke", error.Message);
                                    }
                                    return true;
                                }


                                //get MSI ProductVersion
                                try
                                {
                                    // Reads the ProductVersion property from the installer
                                    // package. If that fails, a message is shown and the method
                                    // returns false without launching anything.
                                    msiProductVersion = PropertyTable.Get(sourceFullPath, "ProductVersion");
                                }
                                catch (Exception ex)
                                {
                                    Albeno.Pos.Logger.Log.Fatal("Automatic update (5)", ex);
                                    Gui.Forms.Message.Show(owner, Gui.Strings.List[0], Gui.Strings.List[618], Gui.Strings.List[609]);
                                    return false;
                                }


                                //compare source version to POS version
                                Albeno.Pos.Logger.Log.Info("Version comparison");
                                System.Version msiVersion;
                                System.Version posVersion;
                                // Uses System.Version ordering when both strings parse, so 2.10.0
                                // is newer than 2.9.0. If either fails to parse, it falls back to
                                // string.CompareTo, which compares text; there 2.10.0 against
                                // 2.9.0 is negative, so it would not count as newer. Equal
                                // versions never count as newer.
                                bool isNewerVersion = System.Version.TryParse(msiProductVersion, out msiVersion) && System.Version.TryParse(productVersion, out posVersion)
                                    ? msiVersion.CompareTo(posVersion) > 0
                                    : msiProductVersion.CompareTo(productVersion) == 1;
                                if (isNewerVersion)
                                {
                                    Gui.Forms.Message.Show(owner, Gui.Strings.List[2] + " - " + Gui.Strings.List[604], Gui.Strings.List[605] + ": " + productVersion, 
                                        Gui.Strings.List[606] + ": " + msiProductVersion + "\n\n" + Gui.Strings.List[607] + ".");

                                    try
                                    {
                                        // A full update runs DallaNia.exe from the application's
                                        // own startup folder. A version-only update runs the copy
                                        // under the destination's EPPokretac folder instead.
                                        string dallaNiaPath = System.Windows.Forms.Application.StartupPath.ToString() + @"\";
                                        string dallaNiaFile = dallaNiaPath + "DallaNia.exe";
                                        char[] charsToTrim = { '\\' };
                                        // Trailing backslashes are trimmed because each folder is
                                        // wrapped in quotes in the arguments. Windows command-line
                                        // parsing reads a backslash just before a closing quote as
                                        // an escaped quote.
                                        autoUpdateSourceFolder = autoUpdateSourceFolder.TrimEnd(charsToTrim);
                                        autoUpdateDestinationFolder = autoUpdateDestinationFolder.TrimEnd(charsToTrim);
                                        // gjno is "0" for a full update and "1" for a version-only
                                        // update; the type cannot be None at this point.
                                        string gjno = (automaticUpdateType == Albeno.Pos.SCO.Configuration.AutomaticUpdateType.FullUpdate) ? "0" : "1";

                                        if (automaticUpdateType == Albeno.Pos.SCO.Configuration.AutomaticUpdateType.PosVersionUpdateOnly)
                                        {
                                            dallaNiaFile = autoUpdateDestinationFolder + @"\EPPokretac\DallaNia.exe";
                                        }

                                        var dallaNiaConfiguration = new DallaNiaConfiguration(this.posConfiguration);

                                        // Every value is passed as quoted name=value text.
                                        // instance is the local data source, instancebo and
                                        // destinationComputerName come from DallaNiaConfiguration,
                                        // and posVersion is the installer's version. oj carries
                                        // departmentId, kasa the host's PosNumber, and
                                        // abdejtujeSeBaza the normalised database flag.
                                        string dallaNiaParameters = "DallaNia sourceFolder=\"" + autoUpdateSourceFolder + "\" destinationFolder=\"" + autoUpdateDestinationFolder + "\" destinationComputerName=\"" + dallaNiaConfiguration.DestinationComputerName + "\" instance=\"" + sqlConnectionStringBuilder.DataSource + "\" sa=\"posnet\" password=\"<password>\" language=\"SerbianLatin\" starterType=\"PosStandard\" starterOrder=\"12|6\" restart=\"6\" installPath=\"" + System.Windows.Forms.Application.StartupPath.ToString() + "\" startMode=\"CUI\" posVersion=\"" + msiProductVersion + "\" instancebo=\"" + dallaNiaConfiguration.InstanceBO + "\" oj=\"" + this.departmentId.ToString() + "\" kasa=\"" + this.host.PosNumber.ToString() + "\" gjno=\"" + gjno + "\" abdejtujeSeBaza=\"" + enableDataBaseUpdateWhenAutomaticUpdate + "\"";

                                    Albeno.Pos.Logger.Log.Info("Starting DallaNia.exe process...");
                                    //startup AutomaticUpdate
                                    System.Diagnostics.Process proc = new System.Diagnostics.Process();
                                    try
                                    {
                                        // Shell execute has to be off for output redirection and
                                        // CreateNoWindow to take effect.
                                        proc.StartInfo.UseShellExecute = false;
                                        proc.StartInfo.RedirectStandardOutput = true;
                                        proc.StartInfo.RedirectStandardError = true;
                                        proc.StartInfo.CreateNoWindow = true;
                                        // Under Mono a program started by a backslash path loads its assemblies from no folder.
                                        proc.StartInfo.FileName = dallaNiaFile.Replace('\\', System.IO.Path.DirectorySeparatorChar);
                                        proc.StartInfo.Arguments = dallaNiaParameters;
                                        proc.Start();
                                        // A zero timeout only polls and returns at once, so the
                                        // POS does not wait for the updater. The method then logs,
                                        // reports the new version and returns false.
                                        proc.WaitForExit(0);

                                        //LOG
                                        Albeno.Pos.Logger.Log.Info(Gui.Strings.List[608] + ": " + msiProductVersion);

                                        //inform User
                                        Gui.Forms.Message.Show(owner, Gui.Strings.List[2], Gui.Strings.List[604], Gui.Strings.List[606] + ": " + msiProductVersion);

                                        return false;
                                    }
                                    finally
                                    {
                                        // Disposing releases the Process object's handle only; the
                                        // started updater keeps running.
                                        if (proc != null)
                                        {
                                            proc.Dispose();
                                        }
                                    }

                                }
                                catch
                                {
                                    //LOG
                                    Albeno.Pos.Logger.Log.Info(Gui.Strings.List[610] + ": " + msiProductVersion);

                                    // Any exception while building the arguments or starting the
                                    // process ends up here, since the inner block has only a
                                    // finally. It is logged at Info level and shown to the user,
                                    // and the method returns false.
                                    Gui.Forms.Message.Show(owner, Gui.Strings.List[2] + " - " + Gui.Strings.List[604], Gui.Strings.List[605] + ": " + productVersion, Gui.Strings.List[610] + ": " + msiProductVersion + "\n\n" + Gui.Strings.List[609] + ".");
                                    return false;
                                }
                            }
                        }

                    }

                }

                    //set pos.starter=1 BEFORE U POSLEDNJOJ LINIJI METODE To make AS DEFAULT setting true 
                try
                {
                    // Reached only when no updater was launched and nothing returned early: a
                    // debugger is attached, the mode is None, pos.starter blocked the update, or
                    // the installer is not newer. A failure here is logged and ignored, and the
                    // method still returns true.
                    commandExec = "exec sp_posSetSistemskaKonfiguracija 1,'pos.starter', 1";
                    queryResult = Sql.VratiPodatakExecuteText(commandExec, sqlConnectionStringBuilder.DataSource.ToString(), "sql");
                    Albeno.Pos.Logger.Log.Info("Setting POS configuration pos.starter parameter (allowing automatic update if configurated).");
                }
                catch
                {
                    Albeno.Pos.Logger.Log.Info("ERROR while Setting POS configuration pos.starter parameter (allowing automatic update if configurated).");
                }


                #endregion automatic update FROM DEPARTMENT CONFIGURATION

                return true;

            }
        #endregion public bool AutomaticUpdate(IWin32Window owner)
    }
}
