using System;
using System.Collections;
using System.Collections.Generic;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Devices;

namespace Albeno.Pos
{
	/// <summary>
	/// Represents a single payment.
	/// </summary>
	internal class Payment
	{
        /// <summary>
        /// These fields are set only for cash-on-cashback payments. They hold the extra payment and
        /// the deposit-out used to pay cash back in another currency.
        /// </summary>
        public Payment PaymentCashOnCashBack = null;//dodatak za cash on cashback, plaćanje aerodromskim kešom, a kasa u evru
        public Hosts.Deposit DepositOutOnCashBack = null;//dodatak za cash on cashback; depozit izlaz u slučaju isplate keša aerokeš-om (depozit se pravi tom promenljivom)

		/// <summary>
		/// A payment's group code (ZbirnaSifra) as the last-bill reading switches on it (Host.GetLastBill, Host.FiscalReportsAndLogs.cs); defined nowhere
		/// in the sources, written from that caller: 1 is cash and 2 is cheque as everywhere else the code reads ZbirnaSifra,
		/// the prepaid card's code is not known and 3 (the card group of the SQL stand-in's data) is assumed.
		/// </summary>
		public enum PaymentTypeId
		{
			Cash = 1,
			Cheque = 2,
			UsePrePaidCard = 3
		}

		#region Fields

		public const int FlagAnchor = 1;

		public Albeno.Pos.Devices.PaymentType Fiscal;

		public int Flags;

		public int Id;

		public string Name;

		public int Partner;

        public Albeno.Pos.UI.Forms.EftTransactionDataReceived EftTransactionDataReceived;

		public TagCollection Tags;

        //FINISH DUPLICATE - NON-fisical printer
        public Albeno.Pos.Devices.INonFiscalPrintManager SlipReceiptPrintManager;

		public decimal Total;

		#endregion

		#region Class Methods

		public Payment(int id, decimal total, Albeno.Pos.Devices.PaymentType fiscal)
		{
			this.Fiscal = fiscal;
			this.Id = id;
			this.Total = total;
		}

        /// <summary>
        /// Used when a card terminal returns transaction data for this payment.
        /// </summary>
        public Payment(int id, decimal total, Albeno.Pos.Devices.PaymentType fiscal, Albeno.Pos.UI.Forms.EftTransactionDataReceived eftTransactionDataReceived)
		{
			this.Fiscal = fiscal;
			this.Id = id;
			this.Total = total;
			this.EftTransactionDataReceived = eftTransactionDataReceived;
		}

		public class Tag
		{
			#region Fields

			public string Buffer = string.Empty;
			public Hosts.PaymentMethod.Tag Ptr;

			#endregion

			#region Class Methods

			public Tag(Hosts.PaymentMethod.Tag ptr)
			{
				Ptr = ptr;
			}

			#endregion
		}

		public class TagCollection : CollectionBase
		{
			#region Class Methods

			public TagCollection(Hosts.PaymentMethod.TagCollection tags)
			{
				if (tags != null)
				{
					foreach (Hosts.PaymentMethod.Tag tag in tags)
					{
						List.Add(new Tag(tag));
					}
				}
			}

			public void Add(Tag item)
			{
				if (item != null)
				{
					List.Add(item);
				}
			}

			#endregion

			#region Class Properties

			public Tag this[int index]
			{
				get
				{
					// An index out of range returns null instead of throwing.
					if ((index <= -1) || (index >= List.Count))
					{
						return null;
					}

					return (Tag)List[index];
				}
			}

			#endregion
		}

		#endregion

		private bool enableVoid = true;

		/// <summary>
		/// Povratna vrednost SeniorCard mike.
		/// </summary>
		public LoyaltyVoucher LoyaltyVoucher;

		/// <summary>
		/// Pozvala se opcija Void, ako je ogranicena.
		/// </summary>
		public bool EnableVoid
		{
			get { return enableVoid; }
			set { enableVoid = value; }
		}

		/// <summary>
		/// Formats log output.
		/// </summary>
		/// <returns>Returns already formatted stirng.</returns>
		public override string ToString()
		{
			return string.Format(
				"Payment [Fiscal = {0}, Id = {1}, Name = {2}, Total = {3}]",
				Fiscal, Id, Name, Total);
		}

        /// <summary>
        /// Informacije o svim transakcijama cashback-dela racuna koji se plaća
        /// </summary>
        public PaymentsCashBackCancelParameters PaymentsCashBackCancelParameter { get; set; }
		
	}
}
