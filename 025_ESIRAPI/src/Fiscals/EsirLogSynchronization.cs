/*
 * Uploads locally stored log files to the database in two passes: journal files read whole by
 * LogReaderAll, then fiscal files read line by line by LogReaderLines. The second pass runs even
 * if the first fails. Each failure's detail goes to Logger, while the caller gets one generic
 * error, or null when both passes succeed.
 */
using ESIR_API.Hosts;

namespace ESIR_API.Fiscals
{
    public class EsirLogSynchronization
    {
        private IServer server;
        
        public EsirLogSynchronization(IServer server)
        {
            this.server = server;
        }

        public Errors SynchronizeAll()
        {
            bool errExists = false;
            LogReaderAll jreader = new LogReaderAll(new JournalSynchronize(), this.server);
            
            Errors jerror = jreader.Synchronize();
            
            if (jerror != null)
            {
                Logger.Log.Info("EsirLogSynchronization.SynchronizeAll ==> journal: " + jerror.Message);
                errExists = true;
            }

            LogReaderLines freader = new LogReaderLines(new FiscalSynchronize(), this.server);
            Errors ferror = freader.Synchronize();
            
            if (ferror != null)
            {
                Logger.Log.Info("EsirLogSynchronization.SynchronizeAll ==> fiscal: " + ferror.Message);
                errExists = true;
            }

            // The caller sees one fixed message, not the per-file details, which are only in
            // Logger.
            if (!errExists) return null;

            return new Errors("GREŠKA PRILIKOM SINHRONIZACIJE LOGOVA SA BAZOM PODATAKA. MOLIMO, OBAVESTITE ADMINISTRATORA.", ErrorType.ServiceAuthentication);
        }

    }
}
