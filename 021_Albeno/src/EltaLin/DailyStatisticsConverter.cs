/*
 * Sums the per-acquirer totals on an adapter into one DailyStatistics object. Each helper walks
 * adapter.Totals, parses one string field per entry and adds it up; an entry that fails to parse
 * counts as zero.
 */
using System.Collections.Generic; using System; using ECR; 

namespace Albeno.EltaLin { 
  internal class DailyStatisticsConverter : IDailyStatisticsConverter { 
	public IDailyStatistics Convert(ITransactionParametersAdapter adapter) { 
		IDailyStatistics statistics = new DailyStatistics(); 
		// The division is decimal, so amounts are taken to be in hundredths: entries "1250" and
		// "250" sum to 1500, giving 15.00.
		statistics.DebitTotal = DebitTransactionAmount(adapter.Totals) / 100; 
		statistics.DebitCount = DebitTransactionCount(adapter.Totals); 
		statistics.RefundTotal = RefundTransactionAmount(adapter.Totals) / 100; 
		statistics.RefundCount = RefundTransactionCount(adapter.Totals); 
		return statistics; 
	} 
	
	private int RefundTransactionCount(IEnumerable<TotalV3> totalV3S) { 
		int tot = 0; int stp = 0; 
		foreach (TotalV3 totalV3 in totalV3S) { 
			stp = 0; 
			// The catch resets the step to 0, so one bad entry does not stop the sum or leave a
			// partial value behind.
			try{stp = System.Convert.ToInt32(totalV3.RefundTransactionCount);}catch{stp = 0;} 
			tot += stp; 
		} 
		return tot; 
	} 
	
	private decimal RefundTransactionAmount(IEnumerable<TotalV3> totalV3S) { 
		decimal tot = 0; decimal stp = 0; 
		foreach (TotalV3 totalV3 in totalV3S) { 
			stp = 0; 
			try{stp = System.Convert.ToDecimal(totalV3.RefundTransactionAmount);}catch{stp = 0;} 
			tot += stp; 
		} 
		return tot; 
	} 
	
	private int DebitTransactionCount(IEnumerable<TotalV3> totalV3S) { 
		int tot = 0; int stp = 0; 
		foreach (TotalV3 totalV3 in totalV3S) { 
			stp = 0; 
			try{stp = System.Convert.ToInt32(totalV3.DebitTransactionCount);}catch{stp = 0;} 
			tot += stp; 
		} 
		return tot; 
	} 
	
	private decimal DebitTransactionAmount(IEnumerable<TotalV3> totalV3S) { 
		decimal tot = 0; decimal stp = 0; 
		foreach (TotalV3 totalV3 in totalV3S) { 
			stp = 0; 
			try{stp = System.Convert.ToDecimal(totalV3.DebitTransactionAmount);}catch{stp = 0;} 
			tot += stp; 
		} 
		return tot; 
	} 
  } 
}
