/*
 * Plain container for one day's card debit and refund totals and counts. Each is a settable
 * property over a field that starts at zero, with no validation.
 */
using System.Data.SqlClient;
using Albeno.Pos.Hosts;
using Microsoft.Win32;

namespace Albeno.Pos.Devices
{
    internal class DailyStatistics : IDailyStatistics
    {
		public decimal DebitTotal
		{
			get { return debitTotal;		}
			set { debitTotal = value;	}
		}
		public int DebitCount
		{
			get { return debitCount;	}
			set { debitCount = value; }
		}
		public decimal RefundTotal
		{
			get { return refundTotal;		}
			set { refundTotal = value;	}
		}
		public int RefundCount
		{
			get { return refundCount;	}
			set { refundCount = value;	}
		}
       
		
		decimal debitTotal = 0;
		int debitCount = 0;
		decimal refundTotal = 0;
		int refundCount = 0;

    }
}
