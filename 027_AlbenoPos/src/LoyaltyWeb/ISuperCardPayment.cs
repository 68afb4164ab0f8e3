/*
 * OnShows returns a DialogResult, and DraftLoyaltyPayment is read-only.
 */
using System.Windows.Forms;


namespace Albeno.Pos.LoyaltyWeb
{
    interface ISuperCardPayment
    {
        DialogResult OnShows();
        DraftLoyaltyPayment DraftLoyaltyPayment { get; }
    }
}
