/*
 * Implements IServer without storing anything: every method writes its arguments to the log and
 * returns null Errors, and ref arguments come back untouched. FiscalizationOnLineConfiguration is
 * the one method that builds a real result, a payment-code map wrapped in a
 * FiscalizationOnLineConfiguration that carries the caller's tax-free label. Both
 * SelectJournalList overloads route through the private JournalList, which only logs.
 */
using ESIR_API.Hosts;
using Albeno.Fiscal.Srb;
using System;
using System.Collections.Generic;

namespace ESIR_API.Hosts
{
    public class HostDummy : IServer
    {
        public HostDummy()
        {
            Logger.Log.Info(string.Format("{0} constructor init", "HostDummy"));
        }

        public Errors GetConfiguration(int posNumber, IGetConfiguration config)
        {
            // Reads four fields of config without a null check, so a null config throws
            // NullReferenceException.
            Logger.Log.Info(string.Format("Host.GetConfiguration() parameters: SifraPreduzeca={0}, JezikId={1}, FkOrgJedinica={2}, TaxFreeLabel={3}",
                config.SifraPreduzeca, config.JezikId, config.FkOrgJedinica, config.TaxFreeLabel));
            return null;
        }

        public IFiscalizationOnLineConfiguration FiscalizationOnLineConfiguration(IGetConfiguration config)
        {
            try
            {
                Logger.Log.Info(string.Format("{0} Host.FiscalizationOnLineConfiguration()", "HostDummy"));
                 
                // Maps POS payment codes 0 to 6 to payment type names. Add throws on a repeated
                // key, so each code may appear only once.
                Dictionary<int, string> paysPos2PU = new Dictionary<int, string>();
                paysPos2PU.Add(0, "Other");
                paysPos2PU.Add(1, "Cash");
                paysPos2PU.Add(2, "Card");
                paysPos2PU.Add(3, "Check");
                paysPos2PU.Add(4, "WireTransfer");
                paysPos2PU.Add(5, "Voucher");
                paysPos2PU.Add(6, "MobileMoney");
                 
                IFiscalizationOnLineConfiguration ret = new FiscalizationOnLineConfiguration(config.TaxFreeLabel);
                ret.PaymentsPos2PU = paysPos2PU;

                this.Stop();
                Logger.Log.Info(string.Format("{0} Host.FiscalizationOnLineConfiguration() paysPos2PU list count={1}", "HostDummy", paysPos2PU.Count));

                return ret;
            }
            catch (Exception err)
            {
                Logger.Log.Error("Albeno.Pos.Hosts.Host.FiscalizationOnLineConfiguration()", err);
                // If building the map fails, the fallback still carries the tax-free label but
                // gets no payment map from this method.
                return new FiscalizationOnLineConfiguration(config.TaxFreeLabel);
            }
            finally
            {
                // The finally block runs Stop on every exit, including after the catch returns its
                // fallback.
                this.Stop();
            }
        }

        internal void Stop()
        {
            // Writes one log line and holds no resources to release.
            Logger.Log.Info("HostDummy.Stop()");
        }

        public Errors InsertJournal(IInvoiceResponse invoiceResponse, short tip, IList<string> nonFiscalText)
        {
            Logger.Log.Info("HostDummy.InsertJournal(IInvoiceResponse invoiceResponse)");
            return null;
        }

        public Errors SelectJournalList(DateTime datumOd, DateTime datumDo, ref JournalListItem journalListItem, ref IList<JournalListHeader> journalList)
        {
            // A date-range query: jikr is passed as an empty string and internalInvoiceNo as
            // false.
            return JournalList(string.Empty, datumOd, datumDo, ref journalListItem, ref journalList, false);
        }

        public Errors SelectJournalList(string jikr, ref JournalListItem journalListItem, ref IList<JournalListHeader> journalList, bool internalInvoiceNo)
        {
            // A lookup by jikr: both dates are passed as null to the shared JournalList.
            return JournalList(jikr, null, null, ref journalListItem, ref journalList, internalInvoiceNo);
        }

        /// <summary>
        /// Only logs the filter and the incoming items. journalList is enumerated, so it must not
        /// be null, and neither ref argument is replaced.
        /// </summary>
        private Errors JournalList(string jikr, DateTime? datumOd, DateTime? datumDo, ref JournalListItem journalListItem, ref IList<JournalListHeader> journalList, bool internalInvoiceNo)
        {
            Logger.Log.Info("HostDummy.JournalList(IInvoiceResponse invoiceResponse)");
            Logger.Log.Info(string.Format("jikr:{0}, datumOd:{1}, datumDo:{2}, internalInvoiceNo:{3}",
                jikr, datumOd, datumDo, internalInvoiceNo));

            Logger.Log.Info(string.Format("JIKR_DokumentReference:{0}, DateTimeReference:{1}, InvoiceNo:{2}", 
                journalListItem.JIKR_DokumentReference, journalListItem.DateTimeReference, journalListItem.InvoiceNo));

            foreach(var ret in journalList)
            {
                Logger.Log.Info(string.Format("JournalNumber:{0}, JournalDateTime:{1}, ReceiptNumber:{2}, ReceiptTotal:{3}", 
                    ret.JournalNumber, ret.JournalDateTime, ret.ReceiptNumber, ret.ReceiptTotal));
            }
            return null;
        }

        public Errors InsertPayloadForSuccess(InvoiceFiscalizationResponsePos sto, string requestId, Guid idRacunaIliSesije, int fkOrgJedinica, short brojKase, short tip)
        {
            // The logged Pk_Guid is a new Guid made on every call, not a value passed in or
            // stored.
            Logger.Log.Info(string.Format("@Pk_Guid={0}\n@IKOF={1}\n@JIKR={2}\n@VerifyUrl={3}\n@RadniDan={4}\n@fkOrgJedinica={5}\n@brojKase={6}",
                Guid.NewGuid(), requestId, sto.invoiceNumber, sto.verificationUrl, sto.sdcDateTime, fkOrgJedinica, brojKase));
            return null;
        }

        public Errors InsertFiscalLog(long Fk_FiscalRequest, string input)
        {
            Logger.Log.Info(string.Format("InsertFiscalLog  Fk_FiscalRequest:{0}, input:{1}", Fk_FiscalRequest, input));
            return null;
        }

        public Errors InsertFiscalRequest(FileWatcherStatus statusFlag, string input, ref long Fk_FiscalRequest)
        {
            // Fk_FiscalRequest is logged but left as the caller set it, so no request id is
            // produced.
            Logger.Log.Info(string.Format("InsertFiscalRequest  statusFlag:{0}, input:{1}, Fk_FiscalRequest:{2}", statusFlag, input, Fk_FiscalRequest));
            return null;
        }

        public Errors InsertFiscalResponse(long Fk_FiscalRequest, string input)
        {
            Logger.Log.Info(string.Format("InsertFiscalLog  Fk_FiscalRequest:{0}, input:{1}", Fk_FiscalRequest, input));
            return null;
        }

        public Errors ClearJournal(int daysOld)
        {
            // Nothing is deleted; daysOld is only logged.
            Logger.Log.Info(string.Format("ClearJournal: default treshold {0} daysOld", daysOld));
            return null;
        }
    }
}
