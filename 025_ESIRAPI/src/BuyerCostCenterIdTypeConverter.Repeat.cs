/*
 * Splits a buffer of the form "type<delimiter>data" into a BuyerCostCenterIdType and a data
 * string, which the two getters expose after Convert returns true.
 */
using System;

namespace ESIR_API
{
	public class BuyerCostCenterIdTypeConverter
	{
		string delimiter = ":";
		BuyerCostCenterIdType buyerCostCenterIdType = BuyerCostCenterIdType.NULL;
		string data = string.Empty;

		public BuyerCostCenterIdTypeConverter(string delimiter)
		{
			this.delimiter = delimiter;
		}

		/// <summary>
		/// With delimiter ":" and buffer "10:12345", the type becomes 10 and Data becomes "12345".
		/// Any int casts, even one the enum does not name. A null buffer, a non-number or a missing
		/// second part makes it return false.
		/// </summary>
		public bool Convert(string buffer)
		{
			try
			{
				string[] chunks = buffer.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);

				buyerCostCenterIdType = (BuyerCostCenterIdType)System.Int32.Parse(chunks[0]);

				data = chunks[1];

				return true;
			}
			catch
			{
				return false;
			}
		}

		public BuyerCostCenterIdType GetBuyerCostCenterIdType
		{
			get { return buyerCostCenterIdType; }
		}

		public string Data
		{
			get { return data; }
		}

	}
}
