/*
 * Holds an immutable pair of an integer id and a decimal points amount, both fixed at construction
 * and exposed read-only.
 */
namespace Albeno.Pos
{
	internal class TradeItemLoyaltyInfo
	{
		private readonly int id;
		private readonly decimal points;

		public TradeItemLoyaltyInfo(int id, decimal points)
		{
			this.id = id;
			this.points = points;
		}

		public int Id
		{
			get { return id; }
		}

		public decimal Points
		{
			get { return points; }
		}
	}
}
