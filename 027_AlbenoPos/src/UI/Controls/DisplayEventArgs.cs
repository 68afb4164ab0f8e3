/*
 * Event data that carries five display strings: input buffer, price, total, count and item name.
 * The constructor copies each argument into a settable property without checking it.
 */
namespace Albeno.Pos.UI.Controls
{
	using System;
	using System.Windows.Forms;


	internal class DisplayEventArgs : EventArgs
	{
		private string buffer;

		public DisplayEventArgs(string buffer,  string price, string total, string count, string nameItem)
		{
			this.Buffer = buffer;
			this.Price = price;
			this.Total = total;
			this.Count = count;
			this.NameItem = nameItem;
		}

		public string Buffer
		{
			get { return buffer; }
			set { buffer = value; }
		}

		public string Price { get; set; }

		public string Total { get; set; }

		public string Count { get; set; }

		public string NameItem { get; set; }
	}
}
