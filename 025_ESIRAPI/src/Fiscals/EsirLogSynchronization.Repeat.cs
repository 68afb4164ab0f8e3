/*
 * Pushes locally stored journal and fiscal log files to the database. It first runs LogReaderAll
 * with JournalSynchronize, then LogReaderLines with FiscalSynchronize. Both steps always run, even
 * when the first one fails.
 */
using ESIR_API.Hosts;
using Albeno.Fiscal.Srb;

namespace ESIR_API.Fiscals
{
    public class EsirLogSynchronization
    {
        IServer server;

        public EsirLogSynchronization(IServer server)
        {
            this.server = server;
        }

        public Errors SynchronizeAll()
        {
            bool isError = false;
            LogReaderAll logReaderAll = new LogReaderAll(new JournalSynchronize(), server);
            Errors journal = logReaderAll.Synchronize();
            if (journal!= null)
            {
                Logger.Log.Info("EsirLogSynchronization.SynchronizeAll ==> journal: " + journal.Message);
                isError = true;
            }

            LogReaderLines logReaderLines = new LogReaderLines(new FiscalSynchronize(), server);
            Errors fiscal = logReaderLines.Synchronize();
            if (fiscal != null)
            {
                Logger.Log.Info("EsirLogSynchronization.SynchronizeAll ==> fiscal: " + fiscal.Message);
                isError = true;
            }

            // Each step's detailed message goes only to Logger. The caller gets null when both
            // steps succeeded, or one error with a fixed text otherwise.
            if (!isError)
                return null;
            else
                return new Errors("GREŠKA PRILIKOM SINHRONIZACIJE LOGOVA SA BAZOM PODATAKA. MOLIMO, OBAVESTITE ADMINISTRATORA.", ErrorType.ServiceAuthentication);
        }
    }
}
