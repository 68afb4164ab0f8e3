/*
 * Fixed size of 20 columns and 2 rows, used for every type except Ocd.
 */
namespace Albeno.Displays.Ocd.Client
{
	internal class VfdDisplayInfo : IDisplayInfo
	{
		#region IDisplayInfo Members

		public int Columns
		{
			get { return 20; }
		}

		public int Rows
		{
			get { return 2; }
		}

		#endregion
	}
}
