/*
 * Plain string holder for one acquirer's totals, filled by AuthorisationResponse.SetTotalsV3 and
 * exposed through its TOTALV3s list.
 */
namespace Albeno.EltaLin { 
  public class GetTotalsV3 { 
	public string AcquirerName { get; set; } 
	public string BatchNumber { get; set; } 
	public string DebitTransactionAmount { get; set; } 
	public string DebitTransactionCount { get; set; } 
	public string MoreMessages { get; set; } 
	public string RefundTransactionAmount { get; set; } 
	public string RefundTransactionCount { get; set; } 
	public string SpdhHostTotals { get; set; } 
	public string SpdhTerminalTotals { get; set; } 
  } 
}
