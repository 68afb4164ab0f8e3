/*
 * Builds the cash back configuration from a loaded DataSet. The constructor reads table 21 into
 * pairings keyed by payment method id, copies table 7 as tag rows and reads table 23 as preset
 * amounts. Callers then offer loaded deposits and payment methods through the three Add methods,
 * which keep only ids named in a pairing. GetPurchaseWithCashBackDefine joins each pairing with
 * what was kept, so the Add calls must come first.
 */
namespace Albeno.Pos.UI.Forms {
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;

	using Albeno.Pos.Hosts;
    using Albeno.Pos.SCO;


	internal class PurchaseWithCashBackFactory {

		#region Private 

		private IList<Deposit> purchaseWithCashBackDeposits;
		private IList<PaymentMethod> purchaseWithCashBackPaymentMethod;
		private IList<PaymentMethod> purchaseWithCashBackCash;
		/// <summary>
		/// The key is the cash back payment method id; the value holds that pairing's deposit id
		/// and cash payment id.
		/// </summary>
		private IDictionary<int,PurchaseWithCashBackBase> pairsKeyIsPayment = new Dictionary<int, PurchaseWithCashBackBase>();
		private DataTable dtTags;
		/// <summary>
		/// Stays 5000 unless table 21 has rows; each row overwrites it, so the last row parsed
		/// wins.
		/// </summary>
		private int purchaseWithCashBackMaxValueGlobal = 5000;
		private IList<int> purchaseWithCashBackPRedefinedValues;

		#endregion Private 

		#region Constructor 

		internal PurchaseWithCashBackFactory(DataSet ds) {

			// A failed read is ignored, including a duplicate payment id that makes Dictionary.Add
			// throw. Pairings parsed before the failure stay, and later rows are dropped.
			try {
				GetPairs(ds.Tables[21]);	
			}
			catch {
			}
			// Copy detaches the tag rows from the DataSet, so later changes to the DataSet don't
			// affect them.
			dtTags = ds.Tables[7].Copy() ;

			purchaseWithCashBackDeposits = new List<Deposit>();
			purchaseWithCashBackPaymentMethod = new List<PaymentMethod>();
			purchaseWithCashBackCash = new List<PaymentMethod>();
			purchaseWithCashBackPRedefinedValues = new List< int>();
			try	{
				foreach (DataRow r in ds.Tables[23].Rows) {
					purchaseWithCashBackPRedefinedValues.Add(Converter.Convert2Int(r["cash_back_predefinedValues"]));
				}
			} catch	{
				for(int i=1; i<6; i++) {
					purchaseWithCashBackPRedefinedValues.Add(i*1000);	
				}
			}
		}
		#endregion Constructor 

		#region Internal 

		/// <summary>
		/// True when a deposit with this id was kept by AddDepositCashBack.
		/// </summary>
		internal bool SkipDepositCashBack(int ptr) {
			try {
				Deposit deposit = purchaseWithCashBackDeposits.FirstOrDefault(x => x.Id == ptr);
				if(deposit == null) {
					return false;
				}
				return true;
			}
			catch {
				return false;
			}
		}

		/// <summary>
		/// Keeps the deposit only if some pairing names its id as DepositId, and only once per id.
		/// </summary>
		internal void AddDepositCashBack(Deposit deposit) {
			bool validate = false;

			// validiramo da li je dopusten unos za cash bazck
			// ako ne nema potvrdu da je ispravnom kontekstu
			foreach ( PurchaseWithCashBackBase entry in pairsKeyIsPayment.Values ) {
				if ( entry.DepositId == deposit.Id ) {
					validate = true;
					break;
				}
			}

			// ako je validacija zadovoljena
			if ( validate ) {
				Deposit isFind = purchaseWithCashBackDeposits.FirstOrDefault(x => x.Id == deposit.Id);
				if(isFind == null) {
					purchaseWithCashBackDeposits.Add(deposit);
				}
			}
		}

		/// <summary>
		/// Same rule, checked against the pairing keys, i.e. the cash back payment ids.
		/// </summary>
		internal void AddPaymentCashBack(PaymentMethod paymentMethod) {
			bool validate = false;

			// validiramo da li je dopusten unos za cash bazck
			// ako ne nema potvrdu da je ispravnom kontekstu
			foreach ( int key in pairsKeyIsPayment.Keys ) {
				if ( key == paymentMethod.Id ) {
					validate = true;
					break;
				}
			}

			// ako je validacija zadovoljena
			if ( validate ) {
				PaymentMethod paymentMethodOutGoing = purchaseWithCashBackPaymentMethod.FirstOrDefault(x => x.Id == paymentMethod.Id);
				if(paymentMethodOutGoing == null) {
					purchaseWithCashBackPaymentMethod.Add(paymentMethod);
				}
			}
		}

		/// <summary>
		/// Same rule, checked against each pairing's CashBackId.
		/// </summary>
		internal void AddCashBack(PaymentMethod paymentMethod) {
			bool validate = false;

			// validiramo da li je dopusten unos za cash bazck
			// ako ne nema potvrdu da je ispravnom kontekstu
			foreach ( PurchaseWithCashBackBase entry in pairsKeyIsPayment.Values ) {
				if ( entry.CashBackId == paymentMethod.Id ) {
					validate = true;
					break;
				}
			}

			// ako je validacija zadovoljena
			if ( validate ) {
				PaymentMethod cashBack = purchaseWithCashBackCash.FirstOrDefault(x => x.Id == paymentMethod.Id);
				if(cashBack == null) {
					purchaseWithCashBackCash.Add(paymentMethod);
				}
			}
		}

		/// <summary>
		/// Each row parses four columns with int.Parse, so a non-numeric cell throws out to the
		/// constructor and ends the loop.
		/// </summary>
		private void GetPairs(DataTable dt) {
			foreach ( DataRow r in dt.Rows ) {
				var pair = new PurchaseWithCashBackBase();
				pair.DepositId = int.Parse(r["sifra_kolekcija_cash_back"].ToString());
				pair.CashBackId = int.Parse(r["sifra_Gotovina_cash_back"].ToString());
				purchaseWithCashBackMaxValueGlobal = int.Parse(r["sifra_Placanje_cash_back_Limit_Max"].ToString());
				pairsKeyIsPayment.Add(int.Parse(r["sifra_Placanje_cash_back"].ToString()), pair);
			}
		}

		/// <summary>
		/// Returns one entry per pairing, in dictionary order. A member is null when its id was
		/// never added. Tags are attached to the payment method again on every call.
		/// </summary>
		internal IList<PurchaseWithCashBackDefine> GetPurchaseWithCashBackDefine() {
			IList<PurchaseWithCashBackDefine> list = new List<PurchaseWithCashBackDefine>();
			
			foreach (var entry in pairsKeyIsPayment) {

				// trazim i popunjavam payment 
				PaymentMethod paymentMethod = purchaseWithCashBackPaymentMethod.FirstOrDefault(x => x.Id == entry.Key);

				// trazim i popunjavam collection u slucaju ako sam ucitao
				Deposit depositOut = purchaseWithCashBackDeposits.FirstOrDefault(x => x.Id == entry.Value.DepositId);

				// trazim i popunjavam cash
				PaymentMethod paymentMethodOutCash = purchaseWithCashBackCash.FirstOrDefault(x => x.Id == entry.Value.CashBackId);

				PurchaseWithCashBackDefine pair = new PurchaseWithCashBackDefine();

			    Tags(paymentMethod);
				pair.PaymentMethod = paymentMethod;
				pair.DepositCashBack = depositOut;
				pair.CashBack = paymentMethodOutCash;

				list.Add(pair);
			}

			return list;
		}

		/// <summary>
		/// Column 1 of each tag row holds the payment method id, and matching rows add a Tag built
		/// from columns 0, 2 and 3. Any failure, such as a null payment or a non-numeric cell,
		/// stops the loop silently and keeps the tags already added.
		/// </summary>
		private void Tags(PaymentMethod payment) {
			try {
				foreach ( DataRow row in dtTags.Rows ) {
					int tag_id = int.Parse(row[1].ToString());
					if ( payment.Id == tag_id ) {
						payment.Tags.Add(new PaymentMethod.Tag(int.Parse(row[0].ToString()), row[2].ToString(), row[3].ToString()));
					}
				}
			}
			catch {
			}
		}

		#endregion Internal

		#region Public

		public int PurchaseWithCashBackMaxValueGlobal {
			get{ 
				return purchaseWithCashBackMaxValueGlobal;
			}
		}

		public IList<int> PurchaseWithCashBackPRedefinedValues{
			get{ 
				return purchaseWithCashBackPRedefinedValues;
			}
		}
		#endregion Public
	}
}
