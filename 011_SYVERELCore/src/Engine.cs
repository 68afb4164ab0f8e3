/*
 * Boots, runs and shuts down the background engine. Start checks and recovers the main and log
 * databases, loads configuration, selects a card reader and validates the license. It then hosts
 * an OWIN web API, creates the timers, and starts WMI USB watchers and PC/SC reader and card
 * monitors, moving Config.SDCBootState forward as each stage finishes. All shared state lives in
 * the static Config: once a step sets SDCState to Boot, the state-dependent stages are skipped and
 * Start returns false, though the web API and several timers still start. Timer handlers and card
 * or reader events call Implementation methods and switch the notification and audit timers on or
 * off according to card state. Config_ConfigChanged reschedules timers in response to
 * configuration events and forwards each event to all SignalR hub clients, and Stop releases
 * everything Start created before saving the last invoice data and reader name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Timers;
using Microsoft.Owin.Hosting;
using log4net;
using System.IO;
using SYVEREL.Implementation;
using PCSC.Monitoring;
using System.Threading;
using PCSC;
using PCSC.Reactive;
using PCSC.Reactive.Events;
using System.Reactive.Linq;
using Microsoft.AspNet.SignalR;
using System.Net;
using System.Management;
using System.Threading.Tasks;
using SYVEREL.Common;

namespace SYVEREL.Core
{
    public class Engine
    {
        /// <summary>
        /// The logger is keyed on the declaring type, found through reflection on the current
        /// method, so log entries carry this class's name.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private static string SYVERELPath = "http://localhost:9000/";

        /// <summary>
        /// Card monitor subscription for the selected reader only. ProcessReaderEvent replaces it
        /// when a reader is attached and disposes it when that reader is detached, and Stop
        /// disposes it.
        /// </summary>
        private IDisposable subscription;
        /// <summary>
        /// Subscription to reader attach and detach events, which drive ProcessReaderEvent.
        /// </summary>
        private IDisposable subscriptionDevice;
        /// <summary>
        /// OWIN host returned by WebApp.Start. Disposing it in Stop stops every URL it listens on.
        /// </summary>
        private IDisposable website;
        /// <summary>
        /// The notification and audit timers are always switched together: card and reader events,
        /// ActionInProgress changes and the startup recognition loop all toggle them as a pair.
        /// </summary>
        private System.Timers.Timer tajmerNotifikacija;
        private System.Timers.Timer tajmerAudit;
        /// <summary>
        /// Created disabled in Start. Only Config_ConfigChanged enables it, when the new state is
        /// Ready or BlockedBySignature.
        /// </summary>
        private System.Timers.Timer tajmerPeriodicSent;
        private System.Timers.Timer tajmerActivation;
        private System.Timers.Timer tajmerMonitor;
        /// <summary>
        /// Ticks every 10 seconds after Start to force card recognition until it succeeds or
        /// StartupTimeoutMinutes has passed.
        /// </summary>
        private System.Timers.Timer tajmerStartup;
        /// <summary>
        /// The restart, computer-restart and clock-synchronize timers work as one-shots.
        /// Config_ConfigChanged sets their interval from a target time and enables them, and each
        /// handler disables its own timer before doing its work.
        /// </summary>
        private System.Timers.Timer tajmerRestart;
        private System.Timers.Timer tajmerRestartComputer;
        /// <summary>
        /// One-shot timer aimed at Config.MaintenanceMoment. Its handler re-aims it after each run.
        /// </summary>
        private System.Timers.Timer tajmerMaintenance;
        private System.Timers.Timer tajmerClockSynchronize;

        /// <summary>
        /// PC/SC monitor factories, held as their shared instances. Start and ProcessReaderEvent
        /// use them to build the observable reader and card event streams.
        /// </summary>
        private IDeviceMonitorFactory deviceMonitorFactory = DeviceMonitorFactory.Instance;
        private IMonitorFactory monitorFactory = MonitorFactory.Instance;

        /// <summary>
        /// WMI watchers for USB hub creation and deletion. They may be recreated once in Start's
        /// retry path and are disposed in Stop.
        /// </summary>
        private ManagementEventWatcher insertWatcher;
        private ManagementEventWatcher removeWatcher;

        public Engine()
        {
        }
        /// <summary>
        /// Opens a system-scope PC/SC context, lists its readers and releases the context by
        /// disposing it. Callers catch any exception and fall back to an empty array.
        /// </summary>
        private static string[] GetReaders()
        {
            var contextFactory = ContextFactory.Instance;
            using (var establishedContext = contextFactory.Establish(SCardScope.System))
            {
                return establishedContext.GetReaders();
            }
        }
        /// <summary>
        /// Returns true only when every stage completed without SDCState becoming Boot. Any
        /// exception is caught, sets Boot and returns false.
        /// </summary>
        public bool Start()
        {
            try
            {
                // TajmerStartup_Elapsed measures its timeout from this moment.
                Config.StartupDateTime = DateTime.Now;
                // The handler is subscribed before the timers exist, which is why it null-checks
                // each timer before touching it.
                Config.ConfigChanged += this.Config_ConfigChanged;

                // SDCState starts at PowerOff and SDCBootState starts at Undefined. Each stage
                // below then advances SDCBootState.
                Config.HardwareId = new HardwareID();
                Config.SDCState = SYVERELState.PowerOff;
                Logger.Info("Postavljen status na PowerOff");

                Config.SDCBootState = BootStateEnum.Undefined;
                //Treba kopirati bazu iz default lokacije
                if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SYVEREL.db")) && !File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.Database)))
                {
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SYVEREL.db"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.Database));
                }
                Logger.Info("Lokacija baze:" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.Database));
                Logger.Info("Lokacija log baze:" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.LogDatabase));
                // These paths must be set before any Implementation database call below, since the
                // integrity checks and reads depend on them.
                SYVEREL.Database.DatabaseHelper.Database = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.Database);
                SYVEREL.Database.DatabaseHelper.Log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.LogDatabase);
                SYVEREL.Database.DatabaseHelper.Password = null;

                // The log database is rebuilt when its size cannot be read or is below 16 * 1024
                // (16384). TajmerMaintenance_Elapsed repeats the same test.
                var logDatabaseSize = Implementation.Implementation.GetLogDatabaseSize();
                if (!logDatabaseSize.IsOK || logDatabaseSize.data < 16 * 1024)
                {
                    Implementation.Implementation.RecreateLogDatabase();
                }

                // Finds the drive whose root matches the root of the base directory. The log line
                // shows the used share as 100 minus free * 100 / total, computed in decimal so the
                // division does not truncate. Example: total 200, free 50 gives 100 - 25 = 75.00.
                var systemDrive = System.IO.DriveInfo.GetDrives().Where(p => p.RootDirectory.FullName == System.IO.Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory)).FirstOrDefault();
                if (systemDrive != null)
                {
                    Logger.Info(string.Format("Disk:{0} je popunjen {1}%", System.IO.Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory), (100 - (((decimal)systemDrive.TotalFreeSpace * 100) / (decimal)systemDrive.TotalSize)).ToString("n2")));
                }

                Logger.Info("TimeZone:"+TimeZoneInfo.Local.ToString());


                // Each failed integrity check is followed by one recovery attempt. Both outcomes
                // are only recorded in DBStatus and never stop startup.
                var checkResult = Implementation.Implementation.IntegrityCheckDatabase();

                if (!checkResult.IsOK)
                {
                    // DBStatus is a composite code. Main DB: 10 means failed, 20 means failed then
                    // recovered. Log DB: +1 for failed, +1 more for recovered. A missing
                    // Albeno.Konfigurator.exe adds 100, and a missing Albeno-PFRApp.exe adds
                    // 1000. Example: main recovered, log failed, both exes missing gives 20 + 1 +
                    // 100 + 1000 = 1121.
                    Config.DBStatus = 10;
                    var respRestore = Implementation.Implementation.RecoverDatabase();
                    if (respRestore.IsOK)
                    {
                        Config.DBStatus = 20;
                    }
                }

                // The log database check adds to the value set for the main database instead of
                // replacing it, keeping the composite code described above.
                checkResult = Implementation.Implementation.IntegrityCheckLogDatabase();

                if (!checkResult.IsOK)
                {
                    Config.DBStatus++;
                    var respRestore = Implementation.Implementation.RecoverLogDatabase();
                    if (respRestore.IsOK)
                    {
                        Config.DBStatus++;
                    }
                }

                if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Albeno.Konfigurator.exe")))
                {
                    Config.DBStatus += 100;
                }
                if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Albeno-PFRApp.exe")))
                {
                    Config.DBStatus += 1000;
                }

                // Log rows are pruned with DeleteLogSql(30) and the log database is vacuumed on a
                // background task, so this runs alongside the rest of Start. The main database
                // vacuum runs synchronously here.
                Task.Run(() => {
                    Implementation.Implementation.DeleteLogSql(30);
                    Implementation.Implementation.VacuumLogDatabase();
                });
                Implementation.Implementation.VacuumDatabase();
                Logger.Info("Shrink baza");

                Config.SDCBootState = BootStateEnum.IntegrityChecked;
                // If configuration cannot be read, the state becomes Boot. That skips invoice
                // repair, reader selection, the license check, the regular timers and every
                // monitor below.
                var result = Implementation.Implementation.GetConfigurationOnlyDB();
                if (!result)
                {
                    Logger.Error("Citanje konfiguracije iz baze nije uspelo.");
                    Config.SDCState = SYVERELState.Boot;
                    Logger.Warn("Postavljen status na Boot");
                }
                else
                {
                    // The MRC is built as "17-000", then "2-" when ProductVersion is "2.0" and
                    // "1-" otherwise, then the hardware id. Example: version "2.0" and id "AB12"
                    // give "17-0002-AB12".
                    var newMrc = "17-000" + (Config.ProductVersion == "2.0" ? "2-" : "1-") + Config.HardwareId.HardwareId;

                    // Config.MRC changes only after UpdateMrc succeeds in the database. A failed
                    // update sets Boot, just like a failed configuration read.
                    if (Config.MRC != newMrc)
                    {
                        var resu = Implementation.Implementation.UpdateMrc(newMrc);
                        if (resu.IsOK)
                        {
                            Logger.Warn(string.Format("MRC promenjen sa {0} na {1}",Config.MRC,newMrc));
                            Config.MRC = newMrc;
                           
                        }
                        else
                        {
                            Logger.Error("Azuriranje MRC nije uspelo.");
                            Config.SDCState = SYVERELState.Boot;
                            Logger.Warn("Postavljen status na Boot");
                        }
                    }                    
                }

                // Failures to read monitoring or notification settings are only logged. The
                // defaults already in Config stay in use, and startup continues.
                result = Implementation.Implementation.GetMonitorOnlyDB();
                if (!result)
                {
                    Logger.Warn("Podaci za monitoring nisu procitani. Koristice se podrazumevane vrednosti");
                }
                else
                {
                    Logger.Info("Procitani podaci za monitoring");
                }

                result = Implementation.Implementation.GetNotificationSettings();
                if (!result)
                {
                    Logger.Warn("Podaci za konfiguraciju notifikacija nisu procitani. Koristice se podrazumevane vrednosti");
                }
                else
                {
                    Logger.Info("Procitani podaci za konfiguraciju notifikacija");
                }

                // Invoice repair runs only when the configuration loaded and the MRC update did
                // not fail.
                if (Config.SDCState != SYVERELState.Boot)
                {
                    Implementation.Implementation.RepairInvoices();
                }

                string[] readers = null;
                if (Config.SDCState != SYVERELState.Boot)
                {
                    Config.SDCBootState = BootStateEnum.IntegrityCheckedAndInvRepaired;

                    // When a reader name is already stored, up to 10 attempts are made, 2 seconds
                    // apart, to reach it with a card present. The loop ends at the first success,
                    // so the worst-case wait is about 20 seconds. Failure does not change the
                    // state.
                    if (!string.IsNullOrWhiteSpace(Config.CardReaderName))
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            var respCheckBE_SE = Implementation.Implementation.CheckBEExists_SE(Config.CardReaderName);
                            if (!respCheckBE_SE.IsOK)
                            {
                                Logger.Warn(string.Format("{0}. pokusaj detektovanja citaca {1} sa karticom neuspesan", i + 1, Config.CardReaderName));
                                Thread.Sleep(2 * 1000);
                            }
                            else
                            {
                                Logger.Warn(string.Format("{0}. pokusaj detektovanja citaca {1} sa karticom uspesan", i + 1, Config.CardReaderName));
                                break;
                            }
                        }

                    }

                    try
                    {
                        // Any PC/SC failure is treated as "no readers", which clears
                        // CardReaderName below.
                        readers = GetReaders();
                    }
                    catch (Exception ex)
                    {
                        readers = new string[] { };
                        Logger.Error("Greska dohvatanja readera", ex);
                    }
                    // Readers whose names start with the excluded prefix are removed. After
                    // RemoveAt, i is decremented so the element that shifted into index i is
                    // checked too. Example: [A, excluded, excluded, B] becomes [A, B].
                    if (readers != null && readers.ToList().Count > 0)
                    {
                        List<string> hlp = readers.ToList();
                        for (int i = 0; i < hlp.Count; i++)
                        {
                            if (hlp[i].StartsWith("Windows Hello for Business"))
                            {
                                hlp.RemoveAt(i);
                                i--;
                            }
                        }
                        readers = hlp.ToArray();
                    }

                    // readers is never null at this point, because it was either filled or set to
                    // an empty array. With no readers, CardReaderName becomes null and the card
                    // monitor and card processing below are skipped.
                    if (!readers.Any())
                    {
                        Logger.Error("Citac kartica nije dostupan.");
                        Config.CardReaderName = null;
                    }
                    else
                    {
                        // A single reader is selected even if a different name was stored, and it
                        // becomes the only available reader.
                        if (readers.Length == 1)
                        {
                            Config.CardReaderName = readers[0];
                            Config.AvailableCardReaders = new List<string>();
                            Config.AvailableCardReaders.Add(readers[0]);
                        }
                        else
                        {
                            // With several readers, every name is offered as available. The stored
                            // name is kept if it is still present; otherwise the first reader is
                            // taken. In both cases readers is narrowed to the one selected name,
                            // so the card monitor watches only that reader.
                            Config.AvailableCardReaders = readers.ToList();
                            if (string.IsNullOrWhiteSpace(Config.CardReaderName) || !Config.AvailableCardReaders.Contains(Config.CardReaderName))
                            {
                                Logger.Warn("Postoji vise od jednog dostupnog citaca.Uzimam prvi");
                                Config.CardReaderName = readers[0];
                                readers = new string[] { Config.CardReaderName };
                            }
                            else
                            {
                                readers = new string[] { Config.CardReaderName };
                            }
                        }
                    }

                }



                if (Config.SDCState != SYVERELState.Boot)
                {
                    Config.SDCBootState = BootStateEnum.MultipleReadersManaged;

                    // Online activation is attempted when the license cannot be read, or when it
                    // lacks a License object or has no LargeScaleLicense entries.
                    var licenceResponse = Implementation.Implementation.ReadLicense();
                    Config.License = licenceResponse.data;
                    if (Config.License == null || Config.License.License == null || Config.License.License.LargeScaleLicense == null || Config.License.License.LargeScaleLicense.Count == 0 || !licenceResponse.IsOK)
                    {
                        var validateLicenceResponse = Implementation.Implementation.ActivateAndValidateLicense(true);
                        // The state becomes Inactive when there is still no license object, when
                        // both the read and the validation failed, or when validation failed with
                        // any status other than ServiceUnavailable or RequestTimeout. So those two
                        // statuses are tolerated only when the local read succeeded.
                        if (Config.License == null || Config.License.License == null || (!licenceResponse.IsOK && !validateLicenceResponse.IsOK) || (!validateLicenceResponse.IsOK && validateLicenceResponse.httpStatusCode != HttpStatusCode.ServiceUnavailable && validateLicenceResponse.httpStatusCode != HttpStatusCode.RequestTimeout))
                        {
                            Logger.Error("Licenca nije validna." + validateLicenceResponse.errorMessage);
                            Config.SDCState = SYVERELState.Inactive;
                            Logger.Warn("Postavljen status na Inactive");
                        }
                        else if (!Config.License.License.LicenseExpirationDate.HasValue || Config.License.License.LicenseExpirationDate.Value < DateTime.Now)
                        {
                            Logger.Error("Licenca je istekla.");
                            Config.SDCState = SYVERELState.Inactive;
                            Logger.Warn("Postavljen status na Inactive");
                        }

                    }
                }

                if (Config.SDCState != SYVERELState.Boot)
                {
                    Config.SDCBootState = BootStateEnum.Licenced;
                }

                StartOptions o = new StartOptions();
                string HostName = null;
                try
                {
                    HostName = Dns.GetHostName();
                    // The address list comes from resolving the host name that is itself obtained
                    // by resolving "localhost".
                    IPHostEntry ipHostInfo = Dns.GetHostEntry(Dns.GetHostEntry("localhost").HostName);
                    foreach (IPAddress address in ipHostInfo.AddressList)
                    {
                        if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            if (!address.ToString().Contains("169.254."))
                            {
                                o.Urls.Add("http://" + address.ToString() + ":" + Config.WebSitePort.ToString() + "/");
                            }
                        }
                    }
                    o.Urls.Add("http://" + ipHostInfo.HostName + ":" + Config.WebSitePort.ToString() + "/");
                }
                catch
                {
                    Logger.Warn(string.Format("Problem sa lokalnom masinom:{0}. Hostovace se samo kao localhost", HostName));
                }
                o.Urls.Add("http://localhost:" + Config.WebSitePort.ToString() + "/");
                o.Urls.Add("http://127.0.0.1:" + Config.WebSitePort.ToString() + "/");

                // The web API is hosted whatever SDCState is, including Boot.
                website = WebApp.Start<Startup>(o);
                Config.WebSiteAddresses = new List<string>();
                // The exact URLs being listened on are published in Config.WebSiteAddresses.
                Config.WebSiteAddresses.AddRange(o.Urls);
                Logger.Info("Pokrenut web api servis");

                if (Config.SDCState != SYVERELState.Boot)
                {
                    Config.SDCBootState = BootStateEnum.WebApiHosted;

                    // Periods are configured in seconds and converted to milliseconds.
                    // Notification and audit start enabled here but are switched off and on again
                    // by card events and the startup loop.
                    tajmerNotifikacija = new System.Timers.Timer(Config.TimerPeriodSeconds * 1000);
                    tajmerNotifikacija.Elapsed += new ElapsedEventHandler(TajmerNotifikacija_Elapsed);
                    tajmerNotifikacija.Enabled = true;

                    tajmerAudit = new System.Timers.Timer(Config.OnlineAuditPeriodSeconds * 1000);
                    tajmerAudit.Elapsed += new ElapsedEventHandler(TajmerAudit_Elapsed);
                    tajmerAudit.Enabled = true;

                    // The periodic package timer is only wired up here, not enabled; see
                    // Config_ConfigChanged.
                    tajmerPeriodicSent = new System.Timers.Timer(Config.PeriodicPackageSentPeriodSeconds * 1000);
                    tajmerPeriodicSent.Elapsed += new ElapsedEventHandler(TajmerPeriodicPackageSent_Elapsed);
                }

                // The activation timer fires once every 24 hours (86,400,000 ms) and runs even in
                // Boot state.
                tajmerActivation = new System.Timers.Timer(24 * 60 * 60 * 1000);
                tajmerActivation.Elapsed += new ElapsedEventHandler(TajmerActivation_Elapsed);
                tajmerActivation.Enabled = true;

                tajmerMonitor = new System.Timers.Timer(Config.MonitorPeriodSeconds * 1000);
                tajmerMonitor.Elapsed += new ElapsedEventHandler(TajmerMonitor_Elapsed);
                tajmerMonitor.Enabled = true;

                tajmerStartup = new System.Timers.Timer(1000 * 10);
                tajmerStartup.Elapsed += new ElapsedEventHandler(TajmerStartup_Elapsed);
                tajmerStartup.Enabled = true;

                // Left disabled with the default interval. Config_ConfigChanged sets the real
                // interval before enabling it, and the same applies to the computer-restart and
                // clock-synchronize timers.
                tajmerRestart = new System.Timers.Timer();
                tajmerRestart.Elapsed += new ElapsedEventHandler(TajmerRestart_Elapsed);
                tajmerRestart.Enabled = false;

                tajmerRestartComputer = new System.Timers.Timer();
                tajmerRestartComputer.Elapsed += new ElapsedEventHandler(TajmerRestartComputer_Elapsed);
                tajmerRestartComputer.Enabled = false;

                // The first interval is the time left until MaintenanceMoment. Example: a moment
                // at 02:00 seen at 23:00 gives 3 hours, or 10,800,000 ms.
                tajmerMaintenance = new System.Timers.Timer((Config.MaintenanceMoment - DateTime.Now).TotalMilliseconds);
                tajmerMaintenance.Elapsed += new ElapsedEventHandler(TajmerMaintenance_Elapsed);
                tajmerMaintenance.Enabled = true;

                tajmerClockSynchronize = new System.Timers.Timer();
                tajmerClockSynchronize.Elapsed += new ElapsedEventHandler(TajmerClockSynchronize_Elapsed);
                tajmerClockSynchronize.Enabled = false;

                if (Config.SDCState != SYVERELState.Boot)
                {
                    Config.SDCBootState = BootStateEnum.AuxPeriodicalEventsConfigured;

                    //Activate Device monitor
                    try
                    {
                        // The WMI queries poll every 2 seconds (WITHIN 2) for Win32_USBHub
                        // instances being created or deleted.
                        var insertQuery = new WqlEventQuery("SELECT * FROM __InstanceCreationEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'");
                        insertWatcher = new ManagementEventWatcher(insertQuery);
                        insertWatcher.EventArrived += new EventArrivedEventHandler(DeviceInsertedEvent);
                        insertWatcher.Start();
                        //Device Remove event handler
                        var removeQuery = new WqlEventQuery("SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'");
                        removeWatcher = new ManagementEventWatcher(removeQuery);
                        removeWatcher.EventArrived += new EventArrivedEventHandler(DeviceRemovedEvent);
                        removeWatcher.Start();

                        Logger.Info("Pokrenut monitor USB uredjaja");
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Greska pri konfigurisanju WMI detekcije uredjaja", ex);
                        SYVEREL.Implementation.Implementation.RepairWmiRepository();
                        var insertQuery = new WqlEventQuery("SELECT * FROM __InstanceCreationEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'");
                        if (insertWatcher != null)
                        {
                            insertWatcher.Dispose();
                        }
                        insertWatcher = new ManagementEventWatcher(insertQuery);
                        insertWatcher.EventArrived += new EventArrivedEventHandler(DeviceInsertedEvent);
                        insertWatcher.Start();
                        //Device Remove event handler
                        var removeQuery = new WqlEventQuery("SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'");
                        if (removeWatcher != null)
                        {
                            removeWatcher.Dispose();
                        }
                        removeWatcher = new ManagementEventWatcher(removeQuery);
                        removeWatcher.EventArrived += new EventArrivedEventHandler(DeviceRemovedEvent);
                        removeWatcher.Start();

                        Logger.Info("Pokrenut monitor USB uredjaja");
                    }

                    
                }

                if (Config.SDCState != SYVERELState.Boot)
                {
                    Config.SDCBootState = BootStateEnum.DeviceMonitorStarted;

                    if (!string.IsNullOrWhiteSpace(Config.CardReaderName))
                    {
                        // The card is processed only if the state is not already one of the usable
                        // card states. The state is checked again afterwards because ProcessCard
                        // may change it.
                        if (Config.SDCState != SYVERELState.Ready && Config.SDCState != SYVERELState.BlockedBySignature && Config.SDCState != SYVERELState.PINLocked)
                        {
                            Implementation.Implementation.ProcessCard(true);
                        }
                        if (Config.SDCState == SYVERELState.Ready || Config.SDCState == SYVERELState.BlockedBySignature || Config.SDCState == SYVERELState.PINLocked)
                        {
                            tajmerNotifikacija.Enabled = true;
                            tajmerAudit.Enabled = true;
                            Logger.Info("*Tajmer startovan");
                            // Once initialized, a forced time-server refresh runs in the
                            // background so startup is not held up.
                            if (Config.Initialized == true)
                            {
                                //Forsira se dohvatanje refresh vremena
                                Task.Run(() => Implementation.Implementation.RefreshTimeServerWithoutWindows(true));
                            }
                        }
                    }
                    else
                    {
                        Logger.Warn("Nema detektovanog citaca pa ni provere da li je kartica vec ubacena u citac");
                    }

                    Config.SDCBootState = BootStateEnum.CardDetectionChecked;

                    // Reader events are mapped to text by GetReaderEventText, which may also
                    // select a reader, and then handled by ProcessReaderEvent. onNext does
                    // nothing, and errors go to OnError, after which the stream delivers no more
                    // events.
                    subscriptionDevice = deviceMonitorFactory.CreateObservable(SCardScope.System)
                                                  .Select(GetReaderEventText)
                                                  .Do(ProcessReaderEvent)
                                                  .Subscribe(_ => { },
                                                      OnError);
                    Logger.Info("Pokrenut monitor citaca kartica");

                    if (!string.IsNullOrWhiteSpace(Config.CardReaderName))
                    {
                        // Card events are watched only for the single reader selected above, and
                        // only when a reader is selected.
                        subscription = monitorFactory.CreateObservable(SCardScope.System, readers)
                                              .Select(GetCardEventText)
                                              .Do(ProcessCardEvent)
                                              .Subscribe(_ => { },
                                                  OnError);
                        Logger.Info("Pokrenut monitor kartica");
                    }
                }

                if (Config.SDCState != SYVERELState.Boot)
                {

                    // Every non-Boot state except PINLocked is reset to Inactive here, including
                    // Ready reached by ProcessCard above. TajmerStartup_Elapsed then retries card
                    // processing for as long as the state stays Inactive.
                    if (Config.SDCState != SYVERELState.PINLocked)
                    {
                        Config.SDCState = SYVERELState.Inactive;
                        Logger.Info("Postavljen status na Inactive");
                    }

                    // Undefined marks a completed startup here, just as it marked one not yet
                    // begun at the top.
                    Config.SDCBootState = BootStateEnum.Undefined;

                    // One monitoring pass runs in the background on every exit path, including
                    // both false returns.
                    Task.Run(() => Implementation.Implementation.MonitorProcessing());
                    return true;
                }

                Task.Run(() => Implementation.Implementation.MonitorProcessing());

                if (Config.SDCState != SYVERELState.Boot)
                {
                    Config.SDCState = SYVERELState.Boot;
                }
                return false;


            }
            catch (Exception ex)
            {
                Config.SDCState = SYVERELState.Boot;
                Logger.Error("Greska pri pokretanju komponenti servisa", ex);
                Logger.Info("Postavljen status na Boot");
                Task.Run(() => Implementation.Implementation.MonitorProcessing());

                if (Config.SDCState != SYVERELState.Boot)
                {
                    Config.SDCState = SYVERELState.Boot;
                }
                return false;
            }
        }
        /// <summary>
        /// Every resource is null-checked because Start may have stopped part way. The handler is
        /// unsubscribed first so no further configuration events touch timers that are being
        /// disposed.
        /// </summary>
        public bool Stop()
        {
            try
            {
                Config.ConfigChanged -= this.Config_ConfigChanged;


                if (subscription != null)
                {
                    subscription.Dispose();
                }

                if (subscriptionDevice != null)
                {
                    subscriptionDevice.Dispose();
                }


                if (website != null)
                {
                    website.Dispose();
                }
                if (tajmerNotifikacija != null)
                {
                    tajmerNotifikacija.Enabled = false;
                    // Removing with a new delegate works because delegates compare equal when they
                    // share the same target and method.
                    tajmerNotifikacija.Elapsed -= new ElapsedEventHandler(TajmerNotifikacija_Elapsed);
                    tajmerNotifikacija.Dispose();
                }
                if (tajmerAudit != null)
                {
                    tajmerAudit.Enabled = false;
                    tajmerAudit.Elapsed -= new ElapsedEventHandler(TajmerAudit_Elapsed);
                    tajmerAudit.Dispose();
                }
                if (tajmerPeriodicSent != null)
                {
                    tajmerPeriodicSent.Enabled = false;
                    tajmerPeriodicSent.Elapsed -= new ElapsedEventHandler(TajmerPeriodicPackageSent_Elapsed);
                    tajmerPeriodicSent.Dispose();
                }
                if (tajmerActivation != null)
                {
                    tajmerActivation.Enabled = false;
                    tajmerActivation.Elapsed -= new ElapsedEventHandler(TajmerActivation_Elapsed);
                    tajmerActivation.Dispose();
                }
                if (tajmerMonitor != null)
                {
                    tajmerMonitor.Enabled = false;
                    tajmerMonitor.Elapsed -= new ElapsedEventHandler(TajmerMonitor_Elapsed);
                    tajmerMonitor.Dispose();
                }
                if (tajmerStartup != null)
                {
                    tajmerStartup.Enabled = false;
                    tajmerStartup.Elapsed -= new ElapsedEventHandler(TajmerStartup_Elapsed);
                    tajmerStartup.Dispose();
                }
                if (tajmerRestart != null)
                {
                    tajmerRestart.Enabled = false;
                    tajmerRestart.Elapsed -= new ElapsedEventHandler(TajmerRestart_Elapsed);
                    tajmerRestart.Dispose();
                }
                if (tajmerRestartComputer != null)
                {
                    tajmerRestartComputer.Enabled = false;
                    tajmerRestartComputer.Elapsed -= new ElapsedEventHandler(TajmerRestartComputer_Elapsed);
                    tajmerRestartComputer.Dispose();
                }
                if (tajmerMaintenance != null)
                {
                    tajmerMaintenance.Enabled = false;
                    tajmerMaintenance.Elapsed -= new ElapsedEventHandler(TajmerMaintenance_Elapsed);
                    tajmerMaintenance.Dispose();
                }
                if (tajmerClockSynchronize != null)
                {
                    tajmerClockSynchronize.Enabled = false;
                    tajmerClockSynchronize.Elapsed -= new ElapsedEventHandler(TajmerClockSynchronize_Elapsed);
                    tajmerClockSynchronize.Dispose();
                }
                if (insertWatcher != null)
                {
                    insertWatcher.Dispose();
                }
                if (removeWatcher != null)
                {
                    removeWatcher.Dispose();
                }
                // The last invoice data and the reader name are persisted after all monitors and
                // timers are stopped. Any exception still leaves the state at PowerOff, and Stop
                // returns false.
                Implementation.Implementation.UpdateLastInvoiceData();
                Implementation.Implementation.UpdateCardReaderName(Config.CardReaderName);
                Config.SDCState = SYVERELState.PowerOff;
                Logger.Info("Postavljen status na PowerOff");
            }
            catch (Exception ex)
            {
                Logger.Error("Greska pri zaustavljanju komponenti servisa", ex);
                Config.SDCState = SYVERELState.PowerOff;
                Logger.Info("Postavljen status na PowerOff");
                return false;
            }
            return true;
        }
        public string WebSiteUrl
        {
            get
            {
                // Built from the current port with no trailing slash and only for localhost,
                // unlike the URLs registered in Start.
                return "http://localhost:" + Config.WebSitePort.ToString();
            }
        }

        /// <summary>
        /// Repeats Start's database preparation, copying the default file and setting the helper
        /// paths, then reads the port. Config.WebSitePort changes only on success, and the response
        /// is returned either way so the caller can see a failure.
        /// </summary>
        public BaseResponse<int> GetWebSitePortWhenServis()
        {
            if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SYVEREL.db")) && !File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.Database)))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SYVEREL.db"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.Database));
            }
            Logger.Info("Lokacija baze:" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.Database));
            Logger.Info("Lokacija log baze:" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.LogDatabase));

            SYVEREL.Database.DatabaseHelper.Database = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.Database);
            SYVEREL.Database.DatabaseHelper.Log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.LogDatabase);
            SYVEREL.Database.DatabaseHelper.Password = null;

            var websitePortResponse = Implementation.Implementation.GetWebSitePort();
            if (websitePortResponse.IsOK)
            {
                Config.WebSitePort = websitePortResponse.data;
            }

            return websitePortResponse;
        }

        public SYVERELState SDCState
        {
            get
            {
                return Config.SDCState;
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread for each tick. Without an internet connection the tick is
        /// only logged.
        /// </summary>
        private void TajmerNotifikacija_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (InternetCS.IsConnectedToInternet())
            {
                Logger.Info("Pokrenut periodicni dogadjaj za notifikaciju.");
                Implementation.Implementation.Notifikacija();
            }
            else
            {
                Logger.Info("Pokrenut periodicni dogadjaj za notifikaciju, ali nema interneta.");
            }
        }
        private void TajmerAudit_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (InternetCS.IsConnectedToInternet())
            {
                Logger.Info("Pokrenut periodicni dogadjaj za online start audit.");
                Implementation.Implementation.SendOrExportAudit(true);
            }
            else
            {
                Logger.Info("Pokrenut periodicni dogadjaj za online audit, ali nema interneta.");
            }
        }

        /// <summary>
        /// Packages are sent only while the card state is Ready or BlockedBySignature and an
        /// internet connection is present.
        /// </summary>
        private void TajmerPeriodicPackageSent_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (Config.SDCState == SYVERELState.Ready || Config.SDCState == SYVERELState.BlockedBySignature)
            {
                if (InternetCS.IsConnectedToInternet())
                {
                    Implementation.Implementation.PeriodicSendPackage();
                }
                else
                {
                    Logger.Info("Pokrenut periodicni dogadjaj za slanje racuna, ali nema interneta.");
                }
            }
        }

        /// <summary>
        /// Once a day, activation processing runs and then a non-forced time-server refresh.
        /// </summary>
        private void TajmerActivation_Elapsed(object sender, ElapsedEventArgs e)
        {
            Implementation.Implementation.ActivationProcessing();
            Logger.Info("Pokrenut periodicni dogadjaj za osvezavanje time servera. Osvezavanje se vrsi jednom dnevno");
            Implementation.Implementation.RefreshTimeServerWithoutWindows(false);
        }

        private void TajmerMonitor_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is disabled while MonitorProcessing runs, so a slow pass is not overlapped
            // by the next tick. Re-enabling it restarts the full interval.
            tajmerMonitor.Enabled = false;
            Implementation.Implementation.MonitorProcessing();
            tajmerMonitor.Enabled = true;
        }

        private void TajmerStartup_Elapsed(object sender, ElapsedEventArgs e)
        {
            // RecognitionInProgress guards against overlapping ticks. A tick that finds it set
            // clears it and does nothing else, so the following tick may run again.
            if (Config.RecognitionInProgress)
            {
                Config.RecognitionInProgress = false;
                return;
            }

            Config.RecognitionInProgress = true;
            
            // The loop stops for good after StartupTimeoutMinutes. Example: a 5-minute timeout at
            // 10-second ticks allows about 30 attempts.
            if ((DateTime.Now - Config.StartupDateTime).TotalMinutes > Config.StartupTimeoutMinutes)
            {
                tajmerStartup.Enabled = false;
                Config.RecognitionInProgress = false;
                Logger.Info(string.Format("##Proslo vise od {0} minuta od pokretanja, zaustavlja se forsiranje prepoznavanja kartice.", Config.StartupTimeoutMinutes));
                return;
            }

            // Forced recognition only acts while the state is Inactive. Other states end this tick
            // but keep the timer running.
            if (Config.SDCState != SYVERELState.Inactive)
            {
                Config.RecognitionInProgress = false;
                return;
            }

            if (!string.IsNullOrWhiteSpace(Config.CardReaderName))
            {
                // With a known reader, the card is processed. The two timers are enabled once the
                // card reaches a usable state. The loop stops when the card is PINLocked, when the
                // timeout has passed, or when a UID has been read.
                Implementation.Implementation.ProcessCard(false);
                if (Config.SDCState == SYVERELState.Ready || Config.SDCState == SYVERELState.BlockedBySignature || Config.SDCState == SYVERELState.PINLocked)
                {
                    if (tajmerNotifikacija != null && !tajmerNotifikacija.Enabled)
                    {
                        tajmerNotifikacija.Enabled = true;
                    }
                    if (tajmerAudit != null && !tajmerAudit.Enabled)
                    {
                        tajmerAudit.Enabled = true;
                    }
                    Logger.Info("*Tajmer startovan");
                }
                if (Config.SDCState == SYVERELState.PINLocked)
                {
                    tajmerStartup.Enabled = false;
                    Logger.Info("##Kartica forsirano prepoznata.");
                    // As at startup, a recognized card on an initialized device triggers a forced
                    // background time-server refresh.
                    if (Config.Initialized == true)
                    {
                        //Forsira se dohvatanje refresh vremena
                        Task.Run(() => Implementation.Implementation.RefreshTimeServerWithoutWindows(true));
                    }
                }
                else if ((DateTime.Now - Config.StartupDateTime).TotalMinutes > Config.StartupTimeoutMinutes)
                {
                    tajmerStartup.Enabled = false;
                    Logger.Info(string.Format("##Proslo vise od {0} minuta od pokretanja, zaustavlja se forsiranje prepoznavanja kartice.", Config.StartupTimeoutMinutes));
                }
                else if (!string.IsNullOrWhiteSpace(Config.UID))
                {
                    tajmerStartup.Enabled = false;
                    Logger.Info(string.Format("##Forsirano Prepoznat UID kartice:{0}.", Config.UID));
                }
            }
            else
            {

                // With no selected reader, every reader outside the excluded prefix is tried. The
                // first one where CheckBEExists_SE succeeds is selected and processed, with the
                // same stop rules as above, and the loop breaks.
                string[] readers = null;
                try
                {
                    readers = GetReaders();
                }
                catch (Exception)
                {
                    readers = new string[] { };
                }
                if (readers != null && readers.ToList().Count > 0)
                {
                    List<string> hlp = readers.ToList().Where(p => !p.StartsWith("Windows Hello for Business")).ToList();
                    foreach (var reader in hlp)
                    {
                        var respCheckBE_SE = Implementation.Implementation.CheckBEExists_SE(reader);
                        if (respCheckBE_SE.IsOK)
                        {
                            Config.CardReaderName = reader;
                            Logger.Info("##Citac forsirano prepoznat: " + Config.CardReaderName);
                            Implementation.Implementation.ProcessCard(false);
                            if (Config.SDCState == SYVERELState.Ready || Config.SDCState == SYVERELState.BlockedBySignature || Config.SDCState == SYVERELState.PINLocked)
                            {
                                if (tajmerNotifikacija != null && !tajmerNotifikacija.Enabled)
                                {
                                    tajmerNotifikacija.Enabled = true;
                                }
                                if (tajmerAudit != null && !tajmerAudit.Enabled)
                                {
                                    tajmerAudit.Enabled = true;
                                }
                                Logger.Info("*Tajmer startovan");
                            }
                            if (Config.SDCState == SYVERELState.PINLocked)
                            {
                                tajmerStartup.Enabled = false;
                                Logger.Info("##Kartica forsirano prepoznata.");
                            }
                            else if ((DateTime.Now - Config.StartupDateTime).TotalMinutes > Config.StartupTimeoutMinutes)
                            {
                                tajmerStartup.Enabled = false;
                                Logger.Info(string.Format("##Proslo vise od {0} minuta od pokretanja, zaustavlja se forsiranje prepoznavanja kartice.", Config.StartupTimeoutMinutes));
                            }
                            else if (!string.IsNullOrWhiteSpace(Config.UID))
                            {
                                tajmerStartup.Enabled = false;
                                Logger.Info(string.Format("##Forsirano Prepoznat UID kartice:{0}.", Config.UID));

                            }
                            break;
                        }
                    }
                    // If no reader answered, the first remaining reader is still selected without
                    // processing, so the next tick takes the known-reader branch.
                    if (hlp.Count > 0 && string.IsNullOrWhiteSpace(Config.CardReaderName))
                    {
                        Config.CardReaderName = hlp[0];
                        Logger.Info("##Citac forsirano prepoznat: " + Config.CardReaderName);
                    }
                }
                else
                {
                    Logger.Info("##Pri forsiranom prepoznavanju citac kartica nije prepoznat.");                    
                }
            }

            // The flag is cleared on every normal exit path, including the early returns above.
            Config.RecognitionInProgress = false;


        }
        private void TajmerRestart_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Disabled first so this one-shot cannot fire again while the restart is under way.
            tajmerRestart.Enabled = false;
            Implementation.Implementation.RestartService();
        }
        private void TajmerRestartComputer_Elapsed(object sender, ElapsedEventArgs e)
        {
            tajmerRestartComputer.Enabled = false;
            Implementation.Implementation.RestartComputer();
        }
        private void TajmerMaintenance_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Disabled during the work, then re-aimed at MaintenanceMoment. This relies on
            // MaintenanceMoment having moved past the current time by then; for example, 24 hours
            // ahead gives 86,400,000 ms.
            tajmerMaintenance.Enabled = false;
            Logger.Info("Pokrenut periodicni dogadjaj za odrzavanje");
            var logDatabaseSize = Implementation.Implementation.GetLogDatabaseSize();
            // The log database size check and rebuild are the same as in Start, followed by
            // pruning with DeleteLogSql(30) and a vacuum.
            if (!logDatabaseSize.IsOK || logDatabaseSize.data < 16 * 1024)
            {
                Implementation.Implementation.RecreateLogDatabase();
            }
            Implementation.Implementation.DeleteLogSql(30);
            Implementation.Implementation.VacuumLogDatabase();
            Logger.Info("Zavrsen periodicni dogadjaj za odrzavanje");
            tajmerMaintenance.Interval = (Config.MaintenanceMoment - DateTime.Now).TotalMilliseconds;
            tajmerMaintenance.Enabled = true;
        }
        private void TajmerClockSynchronize_Elapsed(object sender, ElapsedEventArgs e)
        {
            // One-shot: disabled before synchronizing, and rescheduled only by a new configuration
            // event.
            tajmerClockSynchronize.Enabled = false;
            Implementation.Implementation.SynchronizeClock();
        }
        /// <summary>
        /// Receives errors from the Rx streams. The message goes only to the console, not to the
        /// log.
        /// </summary>
        private static void OnError(Exception exception)
        {
            Console.WriteLine("ERROR: {0}", exception.Message);
        }


        /// <summary>
        /// Maps only CardRemoved and CardInserted to non-empty text, and sets the state to Inactive
        /// for both as a side effect. Every other event yields an empty string, which
        /// ProcessCardEvent ignores.
        /// </summary>
        private string GetCardEventText(MonitorEvent ev)
        {
            var text = new StringBuilder();

            switch (ev)
            {
                case CardStatusChanged statusEvent:
                    text.Append("");
                    break;
                case CardRemoved removedEvent:
                    text.Append("izbacena");
                    Config.SDCState = SYVERELState.Inactive;
                    break;
                case CardInserted insertedEvent:
                    text.Append("ubacena");
                    Config.SDCState = SYVERELState.Inactive;
                    break;
                case MonitorInitialized initEvent:
                    text.Append("");
                    break;
                case MonitorCardInfoEvent infoEvent:
                    text.Append("");
                    break;
                default:
                    text.Append("");
                    break;
            }

            return text.ToString();
        }

        private void ProcessCardEvent(string text)
        {
            // On insertion, both timers stop and the card is checked with SelectApplet_SE. Only a
            // card that passes, after a 5-second wait, is processed and notified, and only then
            // are the timers re-enabled. A failing card leaves them off.
            if (text == "ubacena")
            {
                Logger.Info("*Kartica " + text);
                Config.SDCState = SYVERELState.Inactive;
                Logger.Info("Postavljen status na Inactive");
                //Stopiranje tajmera

                tajmerNotifikacija.Enabled = false;
                tajmerAudit.Enabled = false;
                Logger.Info("*Tajmer zaustavljen");

                Logger.Info("*Provera da li je kartica ispravna(da li je dostupan BE)");
                var response = Implementation.Implementation.SelectApplet_SE();

                if (!response.IsOK)
                {
                    Logger.Error("*Kartica nije ispravna");
                }
                else
                {
                    // The 5-second wait blocks the card event callback thread.
                    System.Threading.Thread.Sleep(5000);
                    Implementation.Implementation.ProcessCard(false);
                    Implementation.Implementation.Notifikacija();

                    tajmerNotifikacija.Enabled = true;
                    tajmerAudit.Enabled = true;
                    Logger.Info("*Tajmer startovan");
                }
            }
            else if (text == "izbacena")
            {
                Logger.Info("*Kartica " + text);
                Config.SDCState = SYVERELState.Inactive;
                Logger.Info("Postavljen status na Inactive");
                //Stopiranje tajmera
                tajmerNotifikacija.Enabled = false;
                tajmerAudit.Enabled = false;

                Logger.Info("*Tajmer zaustavljen");
            }
        }


        /// <summary>
        /// Events are recognized by type name. An attach event selects a reader only when none is
        /// selected yet, taking the first name outside the excluded prefix. A detach event counts
        /// only if the selected reader is among those detached. Example: selected "X" with
        /// {"X","Y"} detached gives "ReadersDetached". Anything else gives an empty string, which
        /// ProcessReaderEvent ignores.
        /// </summary>
        private string GetReaderEventText(DeviceMonitorEvent ev)
        {
            if (ev.GetType().Name == "ReadersAttached" && ev.Readers != null)
            {
                if (string.IsNullOrWhiteSpace(Config.CardReaderName))
                {
                    foreach (var reader in ev.Readers)
                    {
                        if (!reader.StartsWith("Windows Hello for Business"))
                        {
                            Config.CardReaderName = reader;
                            return ev.GetType().Name;
                        }
                    }
                    return "";
                }
                else
                {
                    return "";
                }
            }
            else if (ev.GetType().Name == "ReadersDetached" && ev.Readers != null && ev.Readers.Contains(Config.CardReaderName))
            {
                return ev.GetType().Name;
            }
            else
            {
                return "";
            }
        }
        private void ProcessReaderEvent(string text)
        {

            // On attach, timers stop and a new card subscription is made for the newly selected
            // reader, overwriting the field. The card is then checked, and after 5 seconds
            // processed, just as on card insertion.
            if (text == "ReadersAttached")
            {
                tajmerNotifikacija.Enabled = false;
                tajmerAudit.Enabled = false;

                Config.SDCState = SYVERELState.Inactive;
                Logger.Info("Postavljen status na Inactive");
                Logger.Info(string.Format("Citac:{0} ukljucen", Config.CardReaderName));
                Logger.Info("*Tajmer zaustavljen");

                string[] readers = new string[1];
                readers[0] = Config.CardReaderName;
                subscription = monitorFactory.CreateObservable(SCardScope.System, readers)
                                              .Select(GetCardEventText)
                                              .Do(ProcessCardEvent)
                                              .Subscribe(_ => { },
                                                  OnError);


                Logger.Info("Provera da li je kartica ispravna(da li je dostupan BE)");
                var response = Implementation.Implementation.SelectApplet_SE();

                if (!response.IsOK)
                {
                    Logger.Error("*Kartica nije ispravna");
                }
                else
                {
                    System.Threading.Thread.Sleep(5000);
                    Implementation.Implementation.ProcessCard(false);
                    Implementation.Implementation.Notifikacija();

                    tajmerNotifikacija.Enabled = true;
                    tajmerAudit.Enabled = true;
                    Logger.Info("*Tajmer startovan");
                }
            }
            else if (text == "ReadersDetached")
            {
                tajmerNotifikacija.Enabled = false;
                tajmerAudit.Enabled = false;


                Config.SDCState = SYVERELState.Inactive;
                if (subscription != null)
                {
                    subscription.Dispose();
                }

                Logger.Info(string.Format("Citac:{0} iskljucen", Config.CardReaderName));
                Logger.Info("Postavljen status na Inactive");
                Logger.Info("*Tajmer zaustavljen");
                Config.CardReaderName = null;
            }
        }
        /// <summary>
        /// Runs on a WMI thread. The first drive letter found for the inserted hub becomes
        /// Config.USBDrive. The ready removable volumes are then listed, and the list is sent out
        /// through Config.OnConfigChanged.
        /// </summary>
        private void DeviceInsertedEvent(object sender, EventArrivedEventArgs e)
        {
            ManagementBaseObject instance = (ManagementBaseObject)e.NewEvent["TargetInstance"];
            var devices = GetConnectedUsbDrives(instance["DeviceID"].ToString());
            if (devices.Count > 0)
            {
                Config.USBDrive = devices[0];
            }
            var viaibleVolumes = System.IO.DriveInfo.GetDrives().Where(p => p.DriveType == DriveType.Removable && p.IsReady).Select(p => p.RootDirectory).ToList();
            List<string> directories = new List<string>();
            // While the card is in a usable state, volumes holding "<UID>.commands" are moved to
            // the front. Example: E:\ without the file and F:\ with it give [F:\, E:\]. In other
            // states the volumes keep drive order.
            if (Config.SDCState == SYVERELState.Ready || Config.SDCState == SYVERELState.BlockedBySignature || Config.SDCState == SYVERELState.PINLocked)
            {
                foreach (var volume in viaibleVolumes)
                {
                    if (System.IO.File.Exists(Path.Combine(volume.FullName, Config.UID + ".commands")))
                    {
                        if (directories.Count == 0)
                        {
                            directories.Add(volume.FullName);
                        }
                        else
                        {
                            directories.Insert(0, volume.FullName);
                        }
                    }
                    else
                    {
                        directories.Add(volume.FullName);
                    }
                }
            }
            else
            {
                if (viaibleVolumes.Count > 0)
                {
                    directories = viaibleVolumes.Select(p => p.FullName).ToList();
                }
            }
            ConfigChangedEventArgs args = new ConfigChangedEventArgs()
            {
                ChangeType = ConfigChangedEventArgs.ChangeTypeEnum.UBAADireknaKomandaIzAplikacije,
                Directories = directories
            };
            Config.OnConfigChanged(args);
        }
        /// <summary>
        /// Clears Config.USBDrive and recomputes the same ordered list from the volumes still
        /// present, then sends it out with the same change type as insertion.
        /// </summary>
        private void DeviceRemovedEvent(object sender, EventArrivedEventArgs e)
        {
            ManagementBaseObject instance = (ManagementBaseObject)e.NewEvent["TargetInstance"];
            Config.USBDrive = "";
            var viaibleVolumes = System.IO.DriveInfo.GetDrives().Where(p => p.DriveType == DriveType.Removable && p.IsReady).Select(p => p.RootDirectory).ToList();
            List<string> directories = new List<string>();

            if (Config.SDCState == SYVERELState.Ready || Config.SDCState == SYVERELState.BlockedBySignature || Config.SDCState == SYVERELState.PINLocked)
            {
                foreach (var volume in viaibleVolumes)
                {
                    if (System.IO.File.Exists(Path.Combine(volume.FullName, Config.UID + ".commands")))
                    {
                        if (directories.Count == 0)
                        {
                            directories.Add(volume.FullName);
                        }
                        else
                        {
                            directories.Insert(0, volume.FullName);
                        }
                    }
                    else
                    {
                        directories.Add(volume.FullName);
                    }
                }
            }
            else
            {
                if (viaibleVolumes.Count > 0)
                {
                    directories = viaibleVolumes.Select(p => p.FullName).ToList();
                }
            }

            ConfigChangedEventArgs args = new ConfigChangedEventArgs()
            {
                ChangeType = ConfigChangedEventArgs.ChangeTypeEnum.UBAADireknaKomandaIzAplikacije,
                Directories = directories
            };
            Config.OnConfigChanged(args);
        }
        /// <summary>
        /// Walks WMI from USB disk drives to partitions to logical disks. A disk matches when the
        /// hub DeviceID contains its serial number, and the Caption of each of its logical disks
        /// (for example "E:") is returned.
        /// </summary>
        private static List<string> GetConnectedUsbDrives(string DeviceID)
        {
            List<string> result = new List<string>();
            ManagementObjectSearcher diskSearcher = new ManagementObjectSearcher("SELECT DeviceID,SerialNumber FROM Win32_DiskDrive WHERE InterfaceType='USB'");
            foreach (ManagementObject disk in diskSearcher.Get())
            {
                if (DeviceID.Contains(disk["SerialNumber"].ToString()))
                {
                    ManagementObjectSearcher partitionSearcher = new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + disk["DeviceID"].ToString() + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition");
                    foreach (ManagementBaseObject partition in partitionSearcher.Get())
                    {
                        ManagementObjectSearcher logicalSearcher = new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + partition["DeviceID"].ToString() + "'} WHERE AssocClass = Win32_LogicalDiskToPartition");
                        foreach (ManagementBaseObject logical in logicalSearcher.Get())
                        {
                            result.Add(logical["Caption"].ToString());
                        }
                    }
                }
            }
            return result;
        }



        /// <summary>
        /// Handles every configuration change. It adjusts the timers named by the change type,
        /// recomputes the audit interval whatever the type, and forwards the event to all hub
        /// clients.
        /// </summary>
        private void Config_ConfigChanged(object sender, ConfigChangedEventArgs e)
        {
            if (e.ChangeType == ConfigChangedEventArgs.ChangeTypeEnum.PromenjenSDCState)
            {
                if (tajmerPeriodicSent != null)
                {
                    // The periodic package timer runs only in Ready or BlockedBySignature, so
                    // leaving those states stops it.
                    if (e.NewState == SYVERELState.Ready || e.NewState == SYVERELState.BlockedBySignature)
                    {
                        tajmerPeriodicSent.Enabled = true;
                    }
                    else
                    {
                        tajmerPeriodicSent.Enabled = false;
                    }
                }
            }
            else if (e.ChangeType == ConfigChangedEventArgs.ChangeTypeEnum.PromenjenActionInProgress)
            {
                if (tajmerNotifikacija != null)
                {
                    // Notification and audit follow the ActionInProgress flag directly.
                    tajmerNotifikacija.Enabled = e.ActionInProgress;
                }
                if (tajmerAudit != null)
                {
                    tajmerAudit.Enabled = e.ActionInProgress;
                }
            }
            if (tajmerAudit != null)
            {
                // When SE_Sum reaches 75% of SE_Limit, audit runs every 10 minutes; otherwise it
                // uses the configured period. A zero limit counts as 0%. Example: sum 800 and
                // limit 1000 give 80, so the interval is 600,000 ms. The interval is assigned only
                // when it differs.
                var percentage = Config.SE_Limit != 0 ? Config.SE_Sum * 100 / Config.SE_Limit : 0;
                if (percentage >= 75)
                {
                    if (tajmerAudit.Interval != 10 * 60 * 1000)
                    {
                        tajmerAudit.Interval = 10 * 60 * 1000;
                        Logger.Info("Postavljen interval online start audit na 10 minuta zbog priblizavanja BE limita");
                    }
                }
                else
                {
                    if (tajmerAudit.Interval != Config.OnlineAuditPeriodSeconds * 1000)
                    {
                        tajmerAudit.Interval = Config.OnlineAuditPeriodSeconds * 1000;
                        Logger.Info("Postavljen interval online start audit na konfigurisanu vrednost(" + Config.OnlineAuditPeriodSeconds.ToString() + "sekundi) zbog BE limita ispod granice upozorenja");
                    }

                }
            }

            if (e.ChangeType == ConfigChangedEventArgs.ChangeTypeEnum.KonfigurisanPeriodSlanjaMonitoringa)
            {
                if (tajmerMonitor != null)
                {
                    // Only a changed value is assigned, so the monitor period restarts only when
                    // it really changed.
                    if (tajmerMonitor.Interval != (Config.MonitorPeriodSeconds * 1000))
                    {
                        tajmerMonitor.Interval = Config.MonitorPeriodSeconds * 1000;
                    }
                }
            }

            if (e.ChangeType == ConfigChangedEventArgs.ChangeTypeEnum.SetovanRestartServisaNaDefinisanuVrednsot)
            {
                if (tajmerRestart != null)
                {
                    tajmerRestart.Enabled = false;
                    if (e.DatetimeValue.HasValue)
                    {
                        // The interval is the time left until DatetimeValue, with a floor of 1000
                        // ms. Example: 30 seconds ahead gives 30000, and a time already past gives
                        // 1000, so it fires about a second later. Without a value the timer stays
                        // disabled.
                        var interval = (e.DatetimeValue.Value - DateTime.Now).TotalMilliseconds;
                        tajmerRestart.Interval = interval >= 1000 ? interval : 1000;
                        tajmerRestart.Enabled = true;
                    }
                }
            }

            // Both the removal and the instantiation change types only cancel any pending restart.
            if (e.ChangeType == ConfigChangedEventArgs.ChangeTypeEnum.UklonjenRestartServisaNaDefinisanuVrednsot || e.ChangeType == ConfigChangedEventArgs.ChangeTypeEnum.InstanciranRestartServisaNaDefinisanuVrednsot)
            {
                if (tajmerRestart != null)
                {
                    tajmerRestart.Enabled = false;
                }
            }

            if (e.ChangeType == ConfigChangedEventArgs.ChangeTypeEnum.SetovanRestartRacunaraNaDefinisanuVrednost)
            {
                if (tajmerRestartComputer != null)
                {
                    tajmerRestartComputer.Enabled = false;
                    if (e.DatetimeValue.HasValue)
                    {
                        // Same scheduling as the service restart: milliseconds until the target
                        // time, with a floor of 1000.
                        var interval = (e.DatetimeValue.Value - DateTime.Now).TotalMilliseconds;
                        tajmerRestartComputer.Interval = interval >= 1000 ? interval : 1000;
                        tajmerRestartComputer.Enabled = true;
                    }
                }
            }

            if (e.ChangeType == ConfigChangedEventArgs.ChangeTypeEnum.UklonjenRestartRacunaraNaDefinisanuVrednost || e.ChangeType == ConfigChangedEventArgs.ChangeTypeEnum.InstanciranRestartRacunaraNaDefinisanuVrednost)
            {
                if (tajmerRestartComputer != null)
                {
                    tajmerRestartComputer.Enabled = false;
                }
            }

            if (e.ChangeType == ConfigChangedEventArgs.ChangeTypeEnum.SetovanSetovanMomentSinhronizacijeVremenskogServeraComputer)
            {
                if (tajmerClockSynchronize != null)
                {
                    tajmerClockSynchronize.Enabled = false;
                    if (e.DatetimeValue.HasValue)
                    {
                        // Same scheduling for clock synchronization: milliseconds until the target
                        // time, with a floor of 1000, and it stays disabled without a value.
                        var interval = (e.DatetimeValue.Value - DateTime.Now).TotalMilliseconds;
                        tajmerClockSynchronize.Interval = interval >= 1000 ? interval : 1000;
                        tajmerClockSynchronize.Enabled = true;
                    }
                }
            }

            if (e.ChangeType == ConfigChangedEventArgs.ChangeTypeEnum.UklonjenMomentSinhronizacijeVremenskogServeraComputer || e.ChangeType == ConfigChangedEventArgs.ChangeTypeEnum.InstanciranMomentSinhronizacijeVremenskogServeraComputer)
            {
                if (tajmerClockSynchronize != null)
                {
                    tajmerClockSynchronize.Enabled = false;
                }
            }            

            // Each change, of any type, is pushed to every connected SignalR client through the
            // hub context taken from GlobalHost.
            var hubContext = GlobalHost.ConnectionManager.GetHubContext<AlbenoPFRHub>();

            hubContext.Clients.All.Notify(e);
        }
    }
}
