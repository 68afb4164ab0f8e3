/*
 * Watches the Fiscal subfolder of a base path for .json files and fiscalizes each one, then
 * reports the outcome to event subscribers. The constructors create the working folders, pick a
 * real or dummy server and start the watcher. A rename event runs OpenFiles under a lock;
 * OpenFiles reads and deserializes the file, fills the invoice register, sends the request, and
 * hands the file to an input manager to move and log it. The configuration decides whether that
 * manager works on disk or through the database. One log header, server and register are shared by
 * every file this watcher handles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;
using Albeno.Commons.Threading;
using Albeno.Fiscal.Hubie;
using Albeno.Fiscal.Srb;
using Newtonsoft.Json;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using ESIR_API.Fiscals;
using ESIR_API.Hosts;

namespace ESIR_API
{
    public class FileWatcher
    {
        private FileSystemWatcher watcher;

        private string path;

        /// <summary>
        /// Backing delegate for the event. The accessors below change it only through
        /// Interlocked.CompareExchange.
        /// </summary>
        private FileWatcherDelegate n;

        /// <summary>
        /// Lock-free add and remove: each takes a snapshot, builds a new list and swaps it in only
        /// if n still equals the snapshot.
        /// </summary>
        public event FileWatcherDelegate OnFileWatcherNotificatorEvent
        {
            add
            {
                FileWatcherDelegate notif = n;
                FileWatcherDelegate oldNotif;
                do
                {
                    oldNotif = notif;
                    // With no handlers yet, the new handler becomes the whole list. Otherwise it
                    // is combined onto the end.
                    FileWatcherDelegate newNotif = oldNotif == null ? value : (FileWatcherDelegate)Delegate.Combine(oldNotif, value);
                    notif = System.Threading.Interlocked.CompareExchange(ref n, newNotif, oldNotif);
                } while (notif != oldNotif);
            }
            remove
            {
                FileWatcherDelegate notif = n;
                FileWatcherDelegate oldNotif;
                do
                {
                    oldNotif = notif;
                    // A null handler or an empty list leaves n unchanged. Removing a handler that
                    // was never added gives back the same list.
                    FileWatcherDelegate newNotif = ((oldNotif == null) || (value == null)) ? oldNotif : (FileWatcherDelegate)Delegate.Remove(oldNotif, value);
                    notif = System.Threading.Interlocked.CompareExchange(ref n, newNotif, oldNotif);
                } while (notif != oldNotif);
            }
        }

        private readonly string fiscalFdr = "Fiscal";
        private readonly string errorFdr = "Error";
        private readonly string archiveFdr = "Archive";
        private readonly string logFdr = "Log";
        private readonly string journalFdr = "Journal";
        private readonly string doneFdr = "Done";

        private FileWatcherLogHeader fileWatcherLog;

        private IServer server;

        private IWatcherConfiguration watcherConfiguration;

        private IInvoiceRegister invoiceRegister;

        /// <summary>
        /// Uses a Host built from the host string as the server, so results reach the real backend.
        /// </summary>
        public FileWatcher(string path, string host, IWatcherConfiguration watcherConfiguration)
        {
            this.path = path;
            this.CheckAndCreateFolders();
            this.watcher = new FileSystemWatcher();
            this.fileWatcherLog = new FileWatcherLogHeader();
            this.server = new Host(host);
            this.invoiceRegister = new InvoiceRegister(this.server, new InvoiceRegisterControlNull());
            this.InitWatcher();
            this.watcherConfiguration = watcherConfiguration;
        }

        /// <summary>
        /// Uses HostDummy as the server; the rest of the setup is the same as the other
        /// constructor.
        /// </summary>
        public FileWatcher(string path, IWatcherConfiguration watcherConfiguration)
        {
            this.path = path;
            this.CheckAndCreateFolders();
            this.watcher = new FileSystemWatcher();
            this.fileWatcherLog = new FileWatcherLogHeader();
            this.server = new HostDummy();
            this.invoiceRegister = new InvoiceRegister(this.server, new InvoiceRegisterControlNull());
            this.InitWatcher();
            this.watcherConfiguration = watcherConfiguration;
        }

        /// <summary>
        /// Creates six subfolders under the base path. FileWatcherUtil adds the missing backslash
        /// and ignores failures.
        /// </summary>
        private void CheckAndCreateFolders()
        {
            FileWatcherUtil fileWatcherUtil = new FileWatcherUtil();
            fileWatcherUtil.CreateFolder(this.path, this.fiscalFdr);
            fileWatcherUtil.CreateFolder(this.path, this.errorFdr);
            fileWatcherUtil.CreateFolder(this.path, this.archiveFdr);
            fileWatcherUtil.CreateFolder(this.path, this.logFdr);
            fileWatcherUtil.CreateFolder(this.path, this.journalFdr);
            fileWatcherUtil.CreateFolder(this.path, this.doneFdr);
        }

        private void InitWatcher()
        {
            watcher.IncludeSubdirectories = true;
            // Unlike CreateFolder, no separator is added here, so the base path is expected to end
            // with one: "C:\Esir\" gives "C:\Esir\Fiscal".
            watcher.Path = string.Format("{0}{1}", path, this.fiscalFdr);
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess | NotifyFilters.CreationTime | NotifyFilters.Security;
            // Subfolders of Fiscal are watched as well, but only names matching *.json raise
            // events.
            watcher.Filter = "*.json";
            // On Windows only Renamed is handled. A .json file that is created in place without a
            // rename raises no processing.
            watcher.Renamed += new RenamedEventHandler(this.watcher_Renamed);
            // Mono on Linux reports a file renamed into the folder as Created, never as Renamed.
            if (Type.GetType("Mono.Runtime") != null)
                watcher.Created += (sender, e) => this.watcher_Renamed(sender, new RenamedEventArgs(e.ChangeType, watcher.Path, e.Name, e.Name));
            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Files are processed one at a time under a lock, so an overlapping event cannot reuse
        /// the shared log header and register. Renames made meanwhile are still raised and wait.
        /// </summary>
        private void watcher_Renamed(object sender, RenamedEventArgs e)
        {
            lock (watcher)
            {
                INotificatorHelper notificator = this.OpenFiles(e.FullPath, e.Name);
                // Subscribers run on the watcher's event thread while the lock is still held, so a
                // slow handler delays the next file.
                if (n != null)
                {
                    n(new FileWatcherEventArgs(notificator));
                }
            }
        }

        /// <summary>
        /// Always returns a notification: success, error, or fiscalized with a warning. Exceptions
        /// from reading, deserializing or fiscalizing are caught, the file is moved with Error
        /// status, and an error notification is built.
        /// </summary>
        private INotificatorHelper OpenFiles(string fullPath, string fileName)
        {
            // The header is shared, so the previous file's entries are cleared and this file's
            // banner line starts the new log.
            this.fileWatcherLog.Reset(fileName);
            this.fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.OpeningFile);
            INotificatorHelper result;
            // Created before the try so that the catch block can still move and log the file.
            IInputManager manager = new InputManagerFactory().Create(fileName, path, this.fileWatcherLog, fullPath, this.server, this.watcherConfiguration);
            // Gives the catch block a response object to read from even when fiscalization never
            // ran.
            ErrorInvoiceResponse response = new ErrorInvoiceResponse();
            string output = string.Empty;
            string input = string.Empty;
            try
            {
                InvoiceFiscalizationRequestHelper request;
                using (StreamReader file = new StreamReader(fullPath))
                {
                    this.fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.ReadingFile);
                    input = file.ReadToEnd();
                    this.fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.ReadingFinished);
                    this.fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.DeserializationStarting);
                    // json to object
                    request = JsonConvert.DeserializeObject<InvoiceFiscalizationRequestHelper>(input, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Include, DateFormatHandling = DateFormatHandling.IsoDateFormat, Formatting = Formatting.Indented });
                    this.fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.DeserializationFinished);
                }

                this.fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.FiscalizationStarting);

                // A null deserialization result, for example from JSON "null", fails inside
                // InvoiceFiscalization and ends up in the catch below.
                response = this.InvoiceFiscalization(request);

                var error = response.Error;
                // Left empty when there is no invoice response. DbWatcherManager then stores no
                // response, and a File-mode success writes empty text to Done.
                output = response.InvoiceResponse == null ? string.Empty : JsonConvert.SerializeObject(response.InvoiceResponse, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Include, DateFormatHandling = DateFormatHandling.IsoDateFormat, Formatting = Formatting.Indented });

                if (error == null)
                {
                    manager.Move(FileWatcherStatus.ArchiveOk, output, input);
                    result = new NotificatorHelper("Uspešno: " + fileName, "Fiskalizacija datoteke", false, response.InvoiceResponse);
                }
                else if (error.ErrorType != ErrorType.Printing && error.ErrorType != ErrorType.FiscalizationWarn)
                {
                    this.fileWatcherLog.AddItem(FileWatcherLogType.Error, "Fiscalization error " + response.Error.Message);
                    manager.Move(FileWatcherStatus.Error, output, input);
                    result = new NotificatorHelper("Greška: " + fileName + " /" + response.Error.Message + "/", "Fiskalizacija datoteke", true, response.InvoiceResponse);
                }
                else
                {
                    this.fileWatcherLog.AddItem(FileWatcherLogType.Warning, "Fiscalization ok. Print journal copy is necessary." + fileName + " /" + response.Error.Message);
                    manager.Move(FileWatcherStatus.JournalRepeat, output, input);
                    result = new NotificatorHelper("Račun fiskalizovan. Ako nije izašao isečak, iz liste žurnala štampajte kopiju." + fileName + " /" + response.Error.Message + "/", "Fiskalizacija datoteke", true, response.InvoiceResponse);
                }

                this.fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.FiscalizationFinished);
            }
            catch (Exception ex)
            {
                this.fileWatcherLog.AddItem(FileWatcherLogType.Error, ex.Message);
                // output still holds the serialized response if the exception was thrown after
                // fiscalization, for example by Move. Otherwise it is empty.
                manager.Move(FileWatcherStatus.Error, string.IsNullOrEmpty(output) ? string.Empty : output, input);
                result = new NotificatorHelper("Greška: " + ex.Message + " -> " + fileName, "Fiskalizacija datoteke", true, response.InvoiceResponse);
            }
            // Called after Move on every path, so DbWatcherManager already has its request key and
            // the log includes the move steps.
            manager.Log();
            return result;
        }

        private ErrorInvoiceResponse InvoiceFiscalization(InvoiceFiscalizationRequestHelper req)
        {
            // The register instance is reused for every file, so it is reset before this file's
            // items and payment are added.
            this.invoiceRegister.ResetInvoice();

            IInvoiceFiscalizationRequestParameters request = new InvoiceFiscalizationRequestAll(req.buyerCostCenterId,
                req.buyerId,
                req.dateAndTimeOfIssue,
                req.invoiceNumber,
                req.invoiceType,
                req.transactionType,
                req.referentDocumentNumber,
                req.referentDocumentDT,
                Guid.NewGuid(),
                req.cashier,
                req.PayedInAdvanced,
                req.VatInAdvanced,
                req.ToBpayed);

            this.invoiceRegister.RegisterReceiptItem(req.items);

            this.invoiceRegister.RegisterPayment(req.payment);

            // Items and payment must be registered before this call, because Fiscalize reads them
            // from the register.
            return Configuration.Fiscalize(request, this.invoiceRegister);
        }
    }
}
