/*
 * Runs the end-of-day settlement on the terminal. Execute sends a Settlement request; on success
 * it validates the status and the flag and stores the copied reply. If the settlement times out, a
 * CurrentTotals request is sent on a fresh adapter. That fallback is accepted only when the daily
 * statistics validator approves the totals, and otherwise a rejection exception is thrown. The
 * print flag is passed through as a raw string and also decides whether the batch number is
 * replaced.
 */
using Albeno.EltaLin.Test; using ECR; 

namespace Albeno.EltaLin { 
  internal class CloseDayCommand : Command, ICommand { 
    public const string PrinterFlag = "PrintFlag"; 
    
    private ITransactionParametersAdapterFactory factory; 
	private IAuthorisationTypeConverter authorisationTypeConverter; 
	private ICommunicator communicator; 
	private IResponseTypeConverter responseConverter; 
	private ITransactionFlagTypeConverter flagConverter; 
	private IResponseValidator responseValidator; 
	private ITransactionFlagValidator transactionFlagValidator; 
	private IDailyStatisticsConverter dailyStatisticsConverter; 
	private IDailyStatisticsValidator dailyStatisticsValidator; 
    
	private bool lanCommunication; 
   
	public CloseDayCommand(ITransactionParametersAdapterFactory factory, 
						   IAuthorisationTypeConverter authorisationTypeConverter, 
						   ICommunicator communicator, 
						   IResponseTypeConverter responseConverter, 
						   ITransactionFlagTypeConverter flagConverter, 
						   IResponseValidator responseValidator, 
						   ITransactionFlagValidator transactionFlagValidator, 
						   IDailyStatisticsConverter dailyStatisticsConverter, 
						   IDailyStatisticsValidator dailyStatisticsValidator, 
						   bool lanCommunication) { 
		this.factory = factory; 
		this.authorisationTypeConverter = authorisationTypeConverter; 
		this.communicator = communicator; 
		this.responseConverter = responseConverter; 
		this.flagConverter = flagConverter; 
		this.responseValidator = responseValidator; 
		this.transactionFlagValidator = transactionFlagValidator; 
		this.dailyStatisticsConverter = dailyStatisticsConverter; 
		this.dailyStatisticsValidator = dailyStatisticsValidator; 
		this.lanCommunication = lanCommunication; 
    } 
   
    public void Execute() { 
		responseValue = null; 
		
		// The cast throws if PrintFlag holds a non-string; a missing key gives null, which
		// compares unequal to "0".
		bool printFlagZero = ((string)parameters[PrinterFlag]) == "0"; 
		
		try 
		{ 
			ITransactionParametersAdapter adapter = factory.Create(); 
			adapter.TransactionType = authorisationTypeConverter.Convert(AuthorisationType.Settlement); 
			// The flag is passed as given, not through PrinterFlagConverter, so any string reaches
			// the terminal.
			adapter.PrinterFlag = (string)parameters[PrinterFlag]; 
			adapter.LanCommunication = lanCommunication; 
			responseValidator.Validate(responseConverter.Convert(communicator.Send(adapter))); 
			transactionFlagValidator.Validate(flagConverter.Convert(adapter.TransactionFlag)); 
			IAuthorisationResponseManager manager = new AuthorisationResponseManager(); 
			responseValue = manager.Manage(adapter); 
			// Only when printing is off, the batch number is taken from the first totals entry; an
			// empty totals list yields an empty string.
			if (printFlagZero) responseValue.BatchNumber = GetBatchNumber(responseValue); 
		} 
		catch (PosTerminalTimeoutException) 
		{ 
			// Only a timeout leads here; the fallback uses a new adapter and skips the
			// transaction-flag check.
			ITransactionParametersAdapter adapter = factory.Create(); 
			adapter.TransactionType = authorisationTypeConverter.Convert(AuthorisationType.CurrentTotals); 
			adapter.PrinterFlag = (string)parameters[PrinterFlag]; 
			adapter.LanCommunication = lanCommunication; 
			responseValidator.Validate(responseConverter.Convert(communicator.Send(adapter))); 
			IAuthorisationResponseManager manager = new AuthorisationResponseManager(); 
			responseValue = manager.Manage(adapter); 
			// With DailyStatisticsValidator this throws whenever any debit or refund total or
			// count is non-zero. A timeout raised inside this block propagates out of Execute.
			if (!dailyStatisticsValidator.HasTurnover(dailyStatisticsConverter.Convert(adapter))) 
				throw new PosTerminalTransactionRejectionException("Settlement command has not been performed successfully."); 
		} 
    } 
	
	/// <summary>
	/// Indexing an empty list throws, which the bare catch turns into an empty string.
	/// </summary>
	private string GetBatchNumber(IAuthorisationResponse response) { 
		string batchNumber = string.Empty; 
		try { batchNumber = response.TOTALV3s[0].BatchNumber; } catch { batchNumber = string.Empty; } 
		return batchNumber; 
	} 
  } 
}
