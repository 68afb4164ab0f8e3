/*
 * Declares host-side contracts, with no implementation here. IServer loads configuration and
 * stores and queries journals and fiscal request, response and log records, and it reports each
 * outcome as Errors. The internal interfaces cover logging a response, displaying a journal
 * buffer, counting PIN validation results and supplying a connection string.
 */
namespace ESIR_API.Hosts
{
	internal interface IEsirRequestLog
	{
		void ExecuteLog(IInvoiceResponse responce);
	}

	internal interface IJournalPresenter
	{
		string Display(string buffer);
	}

	internal interface IPinValidationCounter
	{
		/// <summary>
		/// This property is write-only, so callers can set whether the PIN is empty but cannot read
		/// it back through this interface.
		/// </summary>
		bool IsEmptyPin { set; }

		void SetCount(Errors error);

		void ResetCount();
	}

	public interface IServer
	{
		Errors GetConfiguration(int posNumber, IGetConfiguration config);

		IFiscalizationOnLineConfiguration FiscalizationOnLineConfiguration(IGetConfiguration config);

		Errors InsertJournal(IInvoiceResponse invoiceResponse, short tip, System.Collections.Generic.IList<string> nonFiscalText);

		Errors SelectJournalList(System.DateTime datumOd, System.DateTime datumDo, ref JournalListItem journalListItem, ref System.Collections.Generic.IList<JournalListHeader> journalList);

		Errors SelectJournalList(string jikr, ref JournalListItem journalListItem, ref System.Collections.Generic.IList<JournalListHeader> journalList, bool internalInvoiceNo);

		Errors InsertPayloadForSuccess(Albeno.Fiscal.Srb.InvoiceFiscalizationResponsePos sto, string requestId, System.Guid idRacunaIliSesije, int fkOrgJedinica, short brojKase, short tip);

		Errors InsertFiscalLog(long Fk_FiscalRequest, string input);

		/// <summary>
		/// The key comes back through the ref parameter and has the same type as the
		/// Fk_FiscalRequest that InsertFiscalLog and InsertFiscalResponse take.
		/// </summary>
		Errors InsertFiscalRequest(FileWatcherStatus statusFlag, string input, ref long Fk_FiscalRequest);

		Errors InsertFiscalResponse(long Fk_FiscalRequest, string input);

		Errors ClearJournal(int daysOld);
	}

	internal interface ISqlConnectionManager
	{
		string GetConnectionString { get; }

		void ChangeInitialCatalog(string initialCatalog);
	}
}
