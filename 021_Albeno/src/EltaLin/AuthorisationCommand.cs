/*
 * Builds and sends a card authorisation to the payment terminal and turns the terminal's reply
 * into a response object. Execute reads caller-supplied values from the inherited parameters
 * table, converts them onto a fresh transaction adapter, sends it, checks the response status and
 * the transaction flag, and then copies the adapter's fields into ResponseValue through
 * AuthorisationResponseManager. A PosTerminalTimeoutException starts one identical retry. A second
 * timeout sends the same adapter again as CancelPreviousTransaction and then throws a timeout
 * exception of its own. Parameters must be added before Execute is called.
 */
using System; using System.Collections; using Albeno.EltaLin.Test; 

namespace Albeno.EltaLin { 
	internal class AuthorisationCommand : Command, ICommand { 
		/// <summary>
		/// Keys into the inherited parameters table; the AddParameter caller must use these exact
		/// strings.
		/// </summary>
		public const string ParameterAuthorisationType = "AuthorisationType"; 
		public const string ParameterAmount = "Amount"; 
		public const string ParameterInstallments = "Installments"; 
		public const string PrinterFlag = "PrintFlag"; 
		/// <summary>
		/// The optional second amount is stored under the key "CashAmount", not under a name
		/// matching the constant.
		/// </summary>
		public const string ParameterAmount2 = "CashAmount"; 
		 
		private IResponseValidator responseValidator; 
		private ITransactionFlagValidator transactionFlagValidator; 
		 
		private ITransactionParametersAdapterFactory factory; 
		private IAuthorisationTypeConverter authorisationTypeConverter; 
		private Albeno.EltaLin.Test.IAmountConverter amountConverter; 
		private IInstallmentsNumberConverter installmentsNumberConverter; 
		private ICommunicator communicator; 
		private IResponseTypeConverter responseTypeConverter; 
		private ITransactionFlagTypeConverter transactionFlagConverter;
		
		private bool lanCommunication; 
		 
		public AuthorisationCommand(ITransactionParametersAdapterFactory factory, 
									IAuthorisationTypeConverter authorisationTypeConverter, 
									Albeno.EltaLin.Test.IAmountConverter amountConverter, 
									IInstallmentsNumberConverter installmentsNumberConverter, 
									ICommunicator communicator, 
									IResponseTypeConverter responseTypeConverter, 
									ITransactionFlagTypeConverter transactionFlagConverter, 
									IResponseValidator responseValidator, 
									ITransactionFlagValidator transactionFlagValidator, 
									bool lanCommunication) { 
			this.factory = factory; 
			this.authorisationTypeConverter = authorisationTypeConverter; 
			this.amountConverter = amountConverter; 
			this.installmentsNumberConverter = installmentsNumberConverter; 
			this.communicator = communicator; 
			this.responseTypeConverter = responseTypeConverter; 
			this.transactionFlagConverter = transactionFlagConverter; 
			this.responseValidator = responseValidator; 
			this.transactionFlagValidator = transactionFlagValidator; 
			this.lanCommunication = lanCommunication; 
		} 
		 
		public void Execute() { 
			// Cleared first so that any exception below leaves ResponseValue null rather than
			// holding the result of an earlier run.
			responseValue = null; 
			
			Log("ITransactionParametersAdapter [create.adapter]"); 
			ITransactionParametersAdapter adapter = factory.Create(); 
			// The unboxing casts here and on the amount line throw if the key is missing or holds
			// another type, so AuthorisationType and Amount are required.
			adapter.TransactionType = authorisationTypeConverter.Convert((AuthorisationType)parameters[ParameterAuthorisationType]); 
			Log("adapter.TransactionType = " + adapter.TransactionType); 
			adapter.TransactionAmount1 = amountConverter.Convert((decimal)parameters[ParameterAmount]); 
			Log("adapter.TransactionAmount1 = " + adapter.TransactionAmount1); 
			// Installments is passed as a raw object; InstallmentsNumberConverter turns null into
			// an empty string and, for example, 3 into "03".
			adapter.InstallmentsNumber = installmentsNumberConverter.Convert(parameters[ParameterInstallments]); 
			Log("adapter.InstallmentsNumber = " + adapter.InstallmentsNumber); 
			// The cash amount is optional; when it is absent, adapter.CashAmount is left at
			// whatever the factory gave it.
			if (parameters[ParameterAmount2] != null) { 
				adapter.CashAmount = amountConverter.Convert((decimal)parameters[ParameterAmount2]); 
				Log("adapter.ParameterAmount2 = " + adapter.CashAmount); 
			} 
			IPrinterFlagConverter converter = new PrinterFlagConverter(); 
			// Normalised to "1" only for a parameter whose text is "1"; a missing or any other
			// value becomes "0".
			adapter.PrinterFlag = converter.Convert(parameters[PrinterFlag]); 
			adapter.LanCommunication = lanCommunication; 
			Log("adapter.PrinterFlag = " + adapter.PrinterFlag + ((lanCommunication) ? ", LAN communication" : string.Empty)); 
			Log("ITransactionParametersAdapter [done.adapter]"); 
			 
			try 
			{ 
				Log("IResponseValidator [responseValidator.Validate][communicator.Send(adapter)]"); 
				// The transaction flag is read from the adapter only after Send, because this same
				// adapter object is what Manage later copies the reply fields from.
				responseValidator.Validate(responseTypeConverter.Convert(communicator.Send(adapter))); 
				Log("ITransactionFlagValidator [transactionFlagValidator.Validate][...]"); 
				transactionFlagValidator.Validate(transactionFlagConverter.Convert(adapter.TransactionFlag)); 
				IAuthorisationResponseManager m = new AuthorisationResponseManager(); 
				Log("IAuthorisationResponseManager [manager...init]"); 
				responseValue = m.Manage(adapter); 
				Log("IAuthorisationResponseManager [manager...manager.Manage(adapter)][done]"); 
			} 
			catch (PosTerminalTimeoutException) 
			{ 
				// Only timeouts are caught; any other exception from sending, validating or
				// managing propagates out of Execute unchanged.
				Log("PosTerminalTimeoutException [enter#1]"); 
				try 
				{ 
					// The retry reuses the adapter unchanged, so it repeats the same transaction
					// type and amounts.
					Log("IResponseValidator [responseValidator.Validate][communicator.Send(adapter)]...[repeat#1]"); 
					responseValidator.Validate(responseTypeConverter.Convert(communicator.Send(adapter))); 
					Log("ITransactionFlagValidator [transactionFlagValidator.Validate][...]...[repeat#1]"); 
					transactionFlagValidator.Validate(transactionFlagConverter.Convert(adapter.TransactionFlag)); 
					IAuthorisationResponseManager m = new AuthorisationResponseManager(); 
					Log("IAuthorisationResponseManager [manager...init]...[repeat#1]"); 
					responseValue = m.Manage(adapter); 
					Log("IAuthorisationResponseManager [manager...manager.Manage(adapter)][done]...[repeat#1]"); 
				} 
				catch (PosTerminalTimeoutException) 
				{ 
					Log("PosTerminalTimeoutException [enter#2][terminated....cancelPreviousTransaction]"); 
					// Only TransactionType is overwritten, so the cancel request carries the same
					// amounts and flags as the failed attempts.
					adapter.TransactionType = authorisationTypeConverter.Convert(AuthorisationType.CancelPreviousTransaction); 
					Log("PosTerminalTimeoutException [enter#2][communicator.Send(adapter)]"); 
					// The reply to the cancel is neither converted nor validated; an exception
					// thrown here replaces the timeout exception below.
					communicator.Send(adapter); 
					Log("PosTerminalTimeoutException [enter#2][throw new PosTerminalTimeoutException]"); 
					// ResponseValue is still null when this is thrown.
					throw new PosTerminalTimeoutException("Timeout response status has been returned after two attempts."); 
				} 
			} 
		} 
		
		/// <summary>
		/// The message is formatted only when debug logging is enabled, so the many calls in
		/// Execute cost little otherwise.
		/// </summary>
		private void Log(string message) {
			if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.ResponseValidator.AuthorisationCommand inside Execute ===> {0}.", message);
		}
	} 
}
