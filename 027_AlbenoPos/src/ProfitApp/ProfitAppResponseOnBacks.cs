/*
 * Serializable record of the ProfitApp details stored with an earlier receipt, filled from a data
 * row by ProfitAppResponseOnBacksManager.
 */
namespace Albeno.Pos.ProfitApp {
    [System.Serializable()]
	public class ProfitAppResponseOnBacks {
		public long Pk_Id {get; set;}
		public long TransactionId {get; set;}
		public decimal CashBackBase {get; set;}
		public ProfitAppRequestType AppRequestType {get; set;}
		public string Code {get; set;}
		public string RequestId {get; set;}

		public decimal ProfitAppAmount {get; set;}
	}
}
