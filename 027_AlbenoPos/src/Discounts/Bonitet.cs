using System;
using System.Windows.Forms;

namespace Albeno.Pos.Discounts
{
    /// <summary>
    /// The partner days dialog of a credit sale while the Bonitet service answers: the cashier enters the
    /// days until payment, at most the days the service allows the partner (PartnerDaysTicketsV3.Days).
    /// </summary>
    internal class Bonitet : UI.Forms.PartnersDays
    {
        private Bonitet(decimal total, PartnerDaysTicketsV3 tickets, string name)
            : base(DateTime.Now, string.Empty, name, total, tickets.Days)
        {
        }

        internal static BonitetResultParameters Show(IWin32Window owner, decimal total, PartnerDaysTicketsV3 tickets, string name)
        {
            using (Bonitet dialog = new Bonitet(total, tickets, name))
            {
                dialog.ShowDialog(owner);
                return new BonitetResultParameters(dialog.DialogResult == DialogResult.OK ? dialog.Result : 0, dialog.DialogResult);
            }
        }
    }
}
