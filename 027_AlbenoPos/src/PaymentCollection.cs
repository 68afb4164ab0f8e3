using System;
using System.Collections;
using System.Collections.Generic;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.SCO;

namespace Albeno.Pos
{
	/// <summary>
	/// Represents a list of payment methods.
	/// </summary>
	internal class PaymentCollection : CollectionBase
	{
		#region Fields

		private decimal total;

        /// <summary>
        /// Informacije o svim transakcijama cashback-dela racuna
        /// </summary>
        public PaymentsCashBack PaymentsCashBack { get; set; }
		#endregion

		#region Class Methods

		public void AddFirst(Payment item)
		{
			if (item == null)
			{
				return;
			}

			// Inserting goes through OnInsert, so the running total includes the new item.
			List.Insert(0, item);
		}

		public void Add(Payment item)
		{
			if (item != null)
				List.Add(item);
		}

		public void Remove(Payment item)
		{
			List.Remove(item);
		}

		/// <summary>
		/// Copies Id, Name and the terminal data onto every payment with the same fiscal type.
		/// Total is not changed, so the running total stays valid.
		/// </summary>
		public void Modify(Payment item)
		{
			if (item != null)
			{
				foreach (Payment payment in this)
				{
					if (payment.Fiscal == item.Fiscal)
					{
						payment.Id = item.Id;
						payment.Name = item.Name;
                        payment.EftTransactionDataReceived = item.EftTransactionDataReceived;
                    }
				}
			}
		}
		
		/// <summary>
		/// Handles on insert event.
		/// </summary>
		/// <param name="index">Payment index.</param>
		/// <param name="value">Payment value.</param>
		protected override void OnInsert(int index, object value)
		{
			// The running total is kept in step with inserts and removals. Changing the Total of a
			// payment already in the list, or using the setter, is not tracked.
			total += ((Payment)value).Total;
			base.OnInsert(index, value);
		}

		/// <summary>
		/// Handles on remove event.
		/// </summary>
		/// <param name="index">Payment index.</param>
		/// <param name="value">Payment value.</param>
		protected override void OnRemove(int index, object value)
		{
			total -= ((Payment)value).Total;
			base.OnRemove(index, value);
		}

		#endregion

		#region Class Properties

		/// <summary>
		/// Gets total.
		/// </summary>
		public decimal Total
		{
			get { return total; }
			set { total = value; }
		}

		/// <summary>
		/// Gets or sets the payment in collection.
		/// </summary>
		public Payment this[int index]
		{
			get
			{
				// An index out of range returns null instead of throwing.
				if ((index <= -1) || (index >= List.Count))
				{
					return null;
				}
				return List[index] as Payment;
			}
		}

		#endregion
	}
}
