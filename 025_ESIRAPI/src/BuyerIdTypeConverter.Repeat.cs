/*
 * Reads "number<delimiter>data" into a BuyerIdType and a data string; the getters give the last
 * values Convert stored.
 */
using System;

namespace ESIR_API
{
	public class BuyerIdTypeConverter
	{
		string delimiter = ":";
		BuyerIdType buyerIdType = BuyerIdType.NULL;
		string data = string.Empty;

		public BuyerIdTypeConverter(string delimiter)
		{
			this.delimiter = delimiter;
		}

		/// <summary>
		/// Parts after the second are ignored. If the number parses but no second part follows, the
		/// type is already updated before the method returns false.
		/// </summary>
		public bool Convert(string buffer)
		{
			try
			{
				string[] chunks = buffer.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);

				buyerIdType = (BuyerIdType)System.Int32.Parse(chunks[0]);

				data = chunks[1];

				return true;
			}
			catch
			{
				return false;
			}
		}

		public BuyerIdType GetBuyerIdType
		{
			get { return buyerIdType; }
		}

		public string Data
		{
			get { return data; }
		}

	}
}
