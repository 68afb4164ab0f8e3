/*
 * Queries the terminal for issuer totals of a caller-chosen transaction type, but only when the
 * PrintFlag parameter is exactly "0". The request is sent, the status and flag are validated, and
 * the reply is copied into ResponseValue. A timeout is reported as a rejection exception, with no
 * retry.
 */
using System.Collections.Generic; using Albeno.EltaLin.Test; using ECR; 

namespace Albeno.EltaLin { 
  internal class CurrentIssuerTotals : Command, ICommand { 
	public const string PrinterFlag = "PrintFlag"; 
	public const string ParameterAuthorisationType = "AuthorisationType"; 
	
	private ITransactionParametersAdapterFactory factory; 
	private IAuthorisationTypeConverter authorisationTypeConverter; 
	private ICommunicator communicator; 
	private IResponseTypeConverter responseConverter; 
	private ITransactionFlagTypeConverter flagConverter; 
	private IResponseValidator responseValidator; 
	private ITransactionFlagValidator transactionFlagValidator; 
	
	private bool lanCommunication; 
	
	public CurrentIssuerTotals(ITransactionParametersAdapterFactory factory, 
							   IAuthorisationTypeConverter authorisationTypeConverter, 
							   ICommunicator communicator, 
							   IResponseTypeConverter responseConverter, 
							   ITransactionFlagTypeConverter flagConverter, 
							   IResponseValidator responseValidator, 
							   ITransactionFlagValidator transactionFlagValidator, 
							   bool lanCommunication) { 
		this.factory = factory; 
		this.authorisationTypeConverter = authorisationTypeConverter; 
		this.communicator = communicator; 
		this.responseConverter = responseConverter; 
		this.flagConverter = flagConverter; 
		this.responseValidator = responseValidator; 
		this.transactionFlagValidator = transactionFlagValidator; 
		this.lanCommunication = lanCommunication; 
	} 
	
	public void Execute() { 
		responseValue = null; 
		
		bool printFlagZero = ((string)parameters[PrinterFlag]) == "0"; 
		
		// For any other flag value, including a missing one, the method returns without contacting
		// the terminal and ResponseValue stays null.
		if (!printFlagZero) return; 
		
		try 
		{ 
			ITransactionParametersAdapter adapter = factory.Create(); 
			// AuthorisationType is required; a missing or wrongly typed value makes the unboxing
			// cast throw before anything is sent.
			adapter.TransactionType = authorisationTypeConverter.Convert((AuthorisationType)parameters[ParameterAuthorisationType]); 
			adapter.PrinterFlag = (string)parameters[PrinterFlag]; 
			adapter.LanCommunication = lanCommunication; 
			
			responseValidator.Validate(responseConverter.Convert(communicator.Send(adapter))); 
			transactionFlagValidator.Validate(flagConverter.Convert(adapter.TransactionFlag)); 
			
			IAuthorisationResponseManager manager = new AuthorisationResponseManager(); 
			responseValue = manager.Manage(adapter); 
		} 
		catch (PosTerminalTimeoutException) 
		{ 
			// Exceptions other than a timeout, such as validation failures, propagate unchanged.
			throw new PosTerminalTransactionRejectionException("Settlement command has not been performed successfully."); 
		} 
	} 
  } 
}
