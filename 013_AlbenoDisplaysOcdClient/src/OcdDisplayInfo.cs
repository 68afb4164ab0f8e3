/*
 * Fixed size of 20 columns and 2 rows, chosen when the type is Ocd.
 */
namespace Albeno.Displays.Ocd.Client
{
	internal class OcdDisplayInfo : IDisplayInfo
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
