/*
 * Holds the fields copied back from a terminal transaction, plus a list of per-acquirer totals.
 * All scalar fields are plain get/set wrappers. The totals list is created once per instance and
 * is only refilled through SetTotalsV3, which converts each ECR.TotalV3 into a GetTotalsV3. Any
 * field whose source getter throws is replaced by a default rather than aborting the copy.
 */
using System.Collections.Generic; using Albeno.EltaLin.Test; using System; 

namespace Albeno.EltaLin { 
  public class AuthorisationResponse : IAuthorisationResponse { 
	  private string transactionNumber; 
	  private string authorizationCode; 
	  private string cardType; 
	  private string cardNumber; 
	  private string transactionDate; 
	  private string transactionTime; 
	  private string tidNumber; 
	  private string midNumber; 
	  private string companyName; 
	  private string batchNumber; 
	  private string emvData; 
	  private string retrievalReferenceNumber; 
	  private string transactionFlag; 
	  private string fullResponseCode; 
	  private string signatureLine; 
	  private string installmentsNumber; 
	  /// <summary>
	  /// CashAmount is an int while TransactionAmount1 is a long, so the two amounts do not share a
	  /// range.
	  /// </summary>
	  private int cashAmount; 
	  private long transactionAmount1; 
	  private List<GetTotalsV3> totalV3s = new List<GetTotalsV3>(); 
	  
	  public int CashAmount { get { return cashAmount; } set { cashAmount = value; } } 
	  public long TransactionAmount1 { get { return transactionAmount1; } set { transactionAmount1 = value; } } 
	  public string TransactionNumber { get { return transactionNumber; } set { transactionNumber = value; } } 
	  public string AuthorizationCode { get { return authorizationCode; } set { authorizationCode = value; } } 
	  public string CardType { get { return cardType; } set { cardType = value; } } 
	  public string CardNumber { get { return cardNumber; } set { cardNumber = value; } } 
	  public string TransactionDate { get { return transactionDate; } set { transactionDate = value; } } 
	  public string TransactionTime { get { return transactionTime; } set { transactionTime = value; } } 
	  public string TidNumber { get { return tidNumber; } set { tidNumber = value; } } 
	  public string MidNumber { get { return midNumber; } set { midNumber = value; } } 
	  public string CompanyName { get { return companyName; } set { companyName = value; } } 
	  public string BatchNumber { get { return batchNumber; } set { batchNumber = value; } } 
	  public string EmvData { get { return emvData; } set { emvData = value; } } 
	  public string RetrievalReferenceNumber { get { return retrievalReferenceNumber; } set { retrievalReferenceNumber = value; } } 
	  public string TransactionFlag { get { return transactionFlag; } set { transactionFlag = value; } } 
	  public string FullResponseCode { get { return fullResponseCode; } set { fullResponseCode = value; } } 
	  public string SignatureLine { get { return signatureLine; } set { signatureLine = value; } } 
	  public string InstallmentsNumber { get { return installmentsNumber; } set { installmentsNumber = value; } } 
	  /// <summary>
	  /// Read-only property that returns the live list; callers see later SetTotalsV3 changes and
	  /// can alter the list themselves.
	  /// </summary>
	  public List<GetTotalsV3> TOTALV3s { get { return totalV3s; } } 
	
	  /// <summary>
	  /// The list is cleared before iterating, so a null argument makes the foreach throw after
	  /// clearing and leaves the list empty.
	  /// </summary>
	  public void SetTotalsV3(List<ECR.TotalV3> totals) { 
		totalV3s.Clear(); 
		foreach (ECR.TotalV3 item in totals) { 
			GetTotalsV3 t = new GetTotalsV3(); 
			// Each field is copied in its own try block, so one failing getter defaults only that
			// field; text fields fall back to an empty string, while the amount, count and Spdh
			// fields fall back to "0".
			try{t.AcquirerName = item.AcquirerName;}catch(Exception ex){if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("SetTotalsV3***AcquirerName ===> {0}.", ex.Message);t.AcquirerName = string.Empty;} 
			try{t.BatchNumber = item.BatchNumber;}catch(Exception ex){if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("SetTotalsV3***BatchNumber ===> {0}.", ex.Message);t.BatchNumber = string.Empty;} 
            try{t.DebitTransactionAmount = item.DebitTransactionAmount;}catch(Exception ex){if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("SetTotalsV3***DebitTransactionAmount ===> {0}.", ex.Message);t.DebitTransactionAmount = "0";} 
            try{t.DebitTransactionCount = item.DebitTransactionCount;}catch(Exception ex){if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("SetTotalsV3***DebitTransactionCount ===> {0}.", ex.Message);t.DebitTransactionCount = "0";} 
			try{t.MoreMessages = item.MoreMessages;}catch(Exception ex){if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("SetTotalsV3***MoreMessages ===> {0}.", ex.Message);t.MoreMessages = string.Empty;} 
            try{t.RefundTransactionAmount = item.RefundTransactionAmount;}catch(Exception ex){if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("SetTotalsV3***RefundTransactionAmount ===> {0}.", ex.Message);t.RefundTransactionAmount = "0";} 
            try{t.RefundTransactionCount = item.RefundTransactionCount;}catch(Exception ex){if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("SetTotalsV3***RefundTransactionCount ===> {0}.", ex.Message);t.RefundTransactionCount = "0";} 
            try{t.SpdhHostTotals = item.SpdhHostTotals;}catch(Exception ex){if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("SetTotalsV3***SpdhHostTotals ===> {0}.", ex.Message);t.SpdhHostTotals = "0";} 
            try{t.SpdhTerminalTotals = item.SpdhTerminalTotals;}catch(Exception ex){if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("SetTotalsV3***SpdhTerminalTotals ===> {0}.", ex.Message);t.SpdhTerminalTotals = "0";} 
			// Every source item adds one entry, even when all of its fields fell back to defaults,
			// so the counts match.
			totalV3s.Add(t); 
		} 
	  } 
  } 
}
