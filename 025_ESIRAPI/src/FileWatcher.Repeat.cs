/*
 * Watches the Fiscal subfolder of a base path for renamed JSON files and processes each one: read,
 * deserialize into an invoice request, fiscalize, then report the outcome to subscribers of
 * OnFileWatcherNotificatorEvent. The constructor creates the folder layout, then builds the log,
 * the server host, the invoice register and the FileSystemWatcher. For each file, OpenFiles resets
 * the log and asks InputManagerFactory for a manager that matches the configuration. It
 * fiscalizes, has the manager Move the file according to the outcome, and finally has it write the
 * Log. Every file uses the same log, server and register, so handling is serialized by a lock on
 * the watcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

using ESIR_API.Fiscals;
using ESIR_API.Hosts;

namespace ESIR_API
{
    public class FileWatcher
    {
        #region instances
        FileSystemWatcher watcher;
        string path;
        /// <summary>
        /// Backing delegate for the event. watcher_Renamed reads it, and only the compare-exchange
        /// loops below replace it.
        /// </summary>
        FileWatcherDelegate bf;
        FileWatcherLogHeader fileWatcherLog;

        IServer server;
        IWatcherConfiguration watcherConfiguration;

        IInvoiceRegister invoiceRegister;
        #endregion

        #region events
        /// <summary>
        /// The custom accessors change bf without a lock. Each loop reads the current delegate,
        /// builds a combined or reduced copy, and swaps it in only if bf still holds the value it
        /// read. If another thread changed bf in between, the loop retries with the new value, so
        /// no concurrent subscribe or unsubscribe is lost.
        /// </summary>
        public event FileWatcherDelegate OnFileWatcherNotificatorEvent
        {
            add
            {
                FileWatcherDelegate bfOld;
                FileWatcherDelegate bfCurrent;
                do
                {
                    bfOld = bf;
                    FileWatcherDelegate bfNew = (FileWatcherDelegate)Delegate.Combine(bfOld, value);
                    bfCurrent = System.Threading.Interlocked.CompareExchange<FileWatcherDelegate>(ref bf, bfNew, bfOld);
                } while (bfCurrent != bfOld);
            }
            remove
            {
                FileWatcherDelegate bfOld;
                FileWatcherDelegate bfCurrent;
                do
                {
                    bfOld = bf;
                    FileWatcherDelegate bfNew = (FileWatcherDelegate)Delegate.Remove(bfOld, value);
                    bfCurrent = System.Threading.Interlocked.CompareExchange<FileWatcherDelegate>(ref bf, bfNew, bfOld);
                } while (bfCurrent != bfOld);
            }
        
        }
        #endregion

        #region Folder structure
        /// <summary>
        /// Subfolders created under the base path. Only Fiscal is watched; the managers move
        /// processed files into the others.
        /// </summary>
        readonly string fiscalFdr = "Fiscal";
        readonly string errorFdr = "Error";
        readonly string archiveFdr = "Archive";
        readonly string logFdr = "Log";
        readonly string journalFdr = "Journal";
        readonly string doneFdr = "Done";
        #endregion

        #region Constructor
        /// <summary>
        /// Builds a Host from the host argument; the other constructor uses HostDummy instead.
        /// Apart from that, both set up the same folders, log, register and watcher.
        /// </summary>
        public FileWatcher(string path, string host, IWatcherConfiguration watcherConfiguration)
        {
            this.path = path;

            // Folders are created before the watcher is pointed at Fiscal, because
            // FileSystemWatcher.Path rejects a directory that does not exist.
            CheckAndCreateFolders();

            watcher = new FileSystemWatcher();
            fileWatcherLog = new FileWatcherLogHeader();
            server = new Host(host);
            // One register serves the watcher's whole lifetime; InvoiceFiscalization resets it for
            // each file.
            invoiceRegister = new InvoiceRegister(server, new InvoiceRegisterControlNull());

            InitWatcher();

            this.watcherConfiguration = watcherConfiguration;
        }

        public FileWatcher(string path, IWatcherConfiguration watcherConfiguration)
        {
            this.path = path;

            CheckAndCreateFolders();

            watcher = new FileSystemWatcher();
            fileWatcherLog = new FileWatcherLogHeader();
            server = new HostDummy();
            invoiceRegister = new InvoiceRegister(server, new InvoiceRegisterControlNull());
            

            InitWatcher();

            this.watcherConfiguration = watcherConfiguration;
        }
        #endregion

        #region private functions
        private void CheckAndCreateFolders()
        {
            FileWatcherUtil fileWatcherUtil = new FileWatcherUtil();
            fileWatcherUtil.CreateFolder(path, fiscalFdr);
            fileWatcherUtil.CreateFolder(path, errorFdr);
            fileWatcherUtil.CreateFolder(path, archiveFdr);
            fileWatcherUtil.CreateFolder(path, logFdr);
            fileWatcherUtil.CreateFolder(path, journalFdr);
            fileWatcherUtil.CreateFolder(path, doneFdr);
        }

        /// <summary>
        /// Only Renamed is subscribed. A file is processed only through a rename event that passes
        /// the *.json filter, in Fiscal or any of its subfolders. Creating or writing a file in
        /// place triggers nothing here.
        /// </summary>
        private void InitWatcher()
        {
            watcher.IncludeSubdirectories = true;
            
            // path is joined to Fiscal with no separator, so it must end with one.
            watcher.Path = string.Format("{0}{1}", path, fiscalFdr);
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess | NotifyFilters.CreationTime | NotifyFilters.Security;
            watcher.Filter = "*.json";

            watcher.Renamed += new RenamedEventHandler(watcher_Renamed);
            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Files are processed one at a time under a lock, so renames made meanwhile are still
        /// raised and wait their turn instead of being dropped.
        /// </summary>
        private void watcher_Renamed(object sender, RenamedEventArgs e)
        {
            // The lock also keeps two files from using the log and invoice register, which
            // OpenFiles shares across all files, at the same time.
            lock (watcher)
            {
                INotificatorHelper notificator = OpenFiles(e.FullPath, e.Name);
                // Subscribers run inside the lock, so the next file waits until every handler has
                // returned.
                if (bf != null)
                {
                    bf(new FileWatcherEventArgs(notificator));
                }
            }
        }

        /// <summary>
        /// Metoda za citanje datoteke u kojoj je opisan racun za fiskalizaciju u json formatu, 
        /// nakon deserijalizacije racuna pokrece se fiskalizacija. 
        /// 
        /// Ako je fiskalizacija uspesna, ulazna datoteka se seli u folder Archive,
        /// a odgovor se smesta u posebnu datoteku u folderu Done.
        /// 
        /// Ako je racun fiskalizovan uz gresku stampe ili upozorenje, datoteka se seli u folder Journal,
        /// a u ostalim slucajevima greske u folder Error.
        /// 
        /// </summary>
        /// <param name="fullPath">Puna putanja do datoteke</param>
        /// <param name="fileName">Naziv datoteke</param>
        private INotificatorHelper OpenFiles(string fullPath, string fileName)
        {
            // Clears what the previous file left in the log and starts a new log headed by this
            // file's name.
            fileWatcherLog.Reset(fileName);
            fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.OpeningFile);
            INotificatorHelper notificatorHelper;

            // The manager decides where the file ends up: folders on disk for a File
            // configuration, otherwise database rows plus archiving or deletion.
            IInputManager inputManager = new InputManagerFactory().Create(fileName, path, fileWatcherLog, 
                fullPath, server, watcherConfiguration);

            // Created up front so the catch block can read InvoiceResponse even when reading or
            // deserializing failed before fiscalization returned.
            ErrorInvoiceResponse fileResponse = new ErrorInvoiceResponse();
            string ReadText = string.Empty;

            string fileRequest = string.Empty;
            try
            {
                InvoiceFiscalizationRequestHelper invoiceFiscalizationRequestHelper;

                // The reader is disposed before fiscalization starts, so the file is no longer
                // held open when the manager moves or deletes it.
                using (StreamReader sr = new StreamReader(fullPath))
                {
                    fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.ReadingFile);
                    fileRequest = sr.ReadToEnd();
                    fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.ReadingFinished);
                    fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.DeserializationStarting);
                    // JSON that is malformed or does not fit the type throws here and goes to the
                    // catch block, which moves the file with Error status.
                    invoiceFiscalizationRequestHelper = JsonConvert.DeserializeObject<InvoiceFiscalizationRequestHelper>(fileRequest,
                       new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Include, DateFormatHandling = DateFormatHandling.IsoDateFormat, Formatting = Formatting.Indented });
                    fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.DeserializationFinished);
                    
                }

                fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.FiscalizationStarting);

                fileResponse = InvoiceFiscalization(invoiceFiscalizationRequestHelper);

                Errors error = fileResponse.Error;
                // The response is serialized again as indented JSON for the manager. When there is
                // no InvoiceResponse it stays empty, and DbWatcherManager then stores no response.
                ReadText = fileResponse.InvoiceResponse == null ? string.Empty : JsonConvert.SerializeObject
                    (fileResponse.InvoiceResponse, new JsonSerializerSettings 
                    { 
                        DefaultValueHandling = DefaultValueHandling.Include, 
                        DateFormatHandling = DateFormatHandling.IsoDateFormat, 
                        Formatting = Formatting.Indented 
                    });

                // No error means success: the file is moved as ArchiveOk and the notification is
                // not flagged as an error.
                if (error == null)
                {
                    inputManager.Move(FileWatcherStatus.ArchiveOk, ReadText, fileRequest);
                    notificatorHelper = new NotificatorHelper("Uspešno: " + fileName, "Fiskalizacija datoteke",
                        false, fileResponse.InvoiceResponse);
                }
                else
                {
                    // Printing errors and fiscalization warnings still count as fiscalized. The
                    // file is moved with JournalRepeat status, and the user is told to print a
                    // journal copy. The notification still carries isError true.
                    if (error.ErrorType == ErrorType.Printing || error.ErrorType == ErrorType.FiscalizationWarn)
                    {
                        fileWatcherLog.AddItem(FileWatcherLogType.Warning, "Fiscalization ok. Print journal copy is necessary." + fileName + " /" + fileResponse.Error.Message);
                        inputManager.Move(FileWatcherStatus.JournalRepeat, ReadText, fileRequest);
                        notificatorHelper = new NotificatorHelper("Račun fiskalizovan. Ako nije izašao isečak, iz liste žurnala štampajte kopiju." + fileName + " /" + fileResponse.Error.Message + "/",
                        "Fiskalizacija datoteke", true, fileResponse.InvoiceResponse);
                    }
                    else
                    {
                        // Every other error type moves the file with Error status.
                        fileWatcherLog.AddItem(FileWatcherLogType.Error, "Fiscalization error " + fileResponse.Error.Message);
                        inputManager.Move(FileWatcherStatus.Error, ReadText, fileRequest);
                        notificatorHelper = new NotificatorHelper("Greška: " + fileName + " /" + fileResponse.Error.Message + "/",
                           "Fiskalizacija datoteke", true, fileResponse.InvoiceResponse);
                    }

                }

                fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.FiscalizationFinished);
            }
            catch (Exception exc)
            {
                // Any exception from reading, deserializing, fiscalizing or moving lands here and
                // moves the file with Error status. ReadText holds a response only if
                // serialization had already run.
                fileWatcherLog.AddItem(FileWatcherLogType.Error, exc.Message);
                inputManager.Move(FileWatcherStatus.Error, string.IsNullOrEmpty(ReadText) ? string.Empty : ReadText, fileRequest);
                notificatorHelper = new NotificatorHelper("Greška: " + exc.Message + " -> " + fileName, 
                    "Fiskalizacija datoteke", true, fileResponse.InvoiceResponse);
            }

            // Runs after Move on every path. DbWatcherManager needs this order, because its log
            // row uses the key that Move obtained.
            inputManager.Log();
            return notificatorHelper;
        }

        /// <summary>
        /// The register is reset before this request's items and payment are registered, because
        /// one instance serves every file. Each call also passes a fresh Guid into the request
        /// parameters.
        /// </summary>
        private ErrorInvoiceResponse InvoiceFiscalization(InvoiceFiscalizationRequestHelper req)
        {
            // ---- fiscalization preparation starts from here
            invoiceRegister.ResetInvoice();
            IInvoiceFiscalizationRequestParameters invoiceFiscalizationRequestAll = 
                new InvoiceFiscalizationRequestAll(req.buyerCostCenterId, req.buyerId, req.dateAndTimeOfIssue, req.invoiceNumber,
                req.invoiceType, req.transactionType, req.referentDocumentNumber, req.referentDocumentDT, Guid.NewGuid(), req.cashier, req.PayedInAdvanced, req.VatInAdvanced, req.ToBpayed);
            invoiceRegister.RegisterReceiptItem(req.items);
            invoiceRegister.RegisterPayment(req.payment);
            // ---- fiscalization preparation ends here
            return Configuration.Fiscalize(invoiceFiscalizationRequestAll, invoiceRegister);
        }
        
        #endregion
    }
}
