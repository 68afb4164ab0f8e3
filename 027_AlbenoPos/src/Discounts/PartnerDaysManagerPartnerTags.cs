/*
 * Asks the user for a number of days through the PartnersDays form. The form gets the date,
 * pattern string, partner and total captured at construction. GetDialogResult has to run before
 * Days means anything: until a dialog closes with a result other than Cancel, Days stays 0. A
 * cancelled dialog keeps whatever value an earlier call stored.
 */
using System;
using System.Windows.Forms;

namespace Albeno.Pos.Discounts
{
    [Serializable]
    internal class PartnerDaysManagerPartnerTags : IPartnerDaysManager
    {
        #region var
        private DateTime date;
        private string regex;
        private string partner;
        private decimal total;
        private int days;
        #endregion

        #region Constructor
        internal PartnerDaysManagerPartnerTags(DateTime date, string regex, string partner, decimal total)
        {
			this.date = date;
			this.regex = regex;
			this.partner = partner;
			this.total = total;
        }
		#endregion

		#region IPartnerDaysManager Members

		public DialogResult GetDialogResult(IWin32Window owner)
		{
            Logger.Log.Debug("Trying to determine realization date. Asking user for number of days until the realization. (OnPartnerDaysManagerPartnerTags)");
			UI.Forms.PartnersDays form = new Albeno.Pos.UI.Forms.PartnersDays(date, regex, partner, total, 0);
			form.ShowDialog(owner);
            // Any result other than Cancel, None or Abort included, takes the form's Result as the
            // day count.
            if (form.DialogResult != DialogResult.Cancel)
            {
                days = form.Result;
            }
            Logger.Log.Debug(string.Format("GetDialogResult. Get dialog.Result = {0}, days = {1}", form.DialogResult, days));
			return form.DialogResult;
		}

		public int Days
		{
			get { return days; }
		}

		public void ExecuteOnHoldBonitet(Basket basket)
		{
            Logger.Log.Debug("Executing void method ExecuteOnHoldBonitet [PartnerDaysManagerPartnerTags]");
        }

		#endregion
	}
}
