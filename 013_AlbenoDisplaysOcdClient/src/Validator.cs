/*
 * Accepts line numbers 1 through Rows, and text that is non-null, non-empty and at most Columns
 * long; with 20 columns, a 21-character string fails.
 */
namespace Albeno.Displays.Ocd.Client
{
	internal class Validator : IValidator
	{
		private readonly IDisplayInfo displayInfo;

		public Validator(IDisplayInfo displayInfo)
		{
			this.displayInfo = displayInfo;
		}

		#region IValidator Members

		public bool ValidateLine(int line)
		{
			if (line <= 0)
			{
				return false;
			}

			if (line > displayInfo.Rows)
			{
				return false;
			}

			return true;
		}

		public bool ValidateText(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}

			if (text.Length > displayInfo.Columns)
			{
				return false;
			}

			return true;
		}

		#endregion
	}
}
