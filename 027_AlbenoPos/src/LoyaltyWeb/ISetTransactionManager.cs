/*
 * Takes a Draft, a loyalty string and an owner Base form, and returns nothing.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    using Albeno.Pos.UI.Forms;

    interface ISetTransactionManager
    {
        void OnSetTransactionCardOnline(Draft draft, string loyalty, Base owner); 
    }
}
