/*
 * Resolves an InternalCard by letting the cashier pick an employee from the Employees dialog
 * instead of reading a card. Cancel returns a fresh card with constructor defaults, and so does a
 * choice whose Ptr is not positive, after a message. Otherwise host.GetSetRadnikPodatak fills the
 * card using the input and the chosen Ptr.
 */
using System.Windows.Forms;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    ////Choose radnika (Koristi PTR)
    internal class ValidateInternalCardSAP : IValidateInternalCard
    {
        private Host host;
        private IWin32Window owner;

        internal ValidateInternalCardSAP (Host host, IWin32Window owner)
        {
            this.host = host;
            this.owner = owner;
        }
        public InternalCard GetInternalCard(string input)
        {
            InternalCard RapInternalCard = new InternalCard();
            Employees employees = new Employees(host);
            employees.ShowDialog(owner);
            if (employees.ResultStatus == Employees.ResultStatusType.Cancel)
            {
                return new InternalCard();
            }
            // The debug line logs the chosen name and Tag before the Ptr check, so rejected
            // choices are logged too.
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Internal Card Transaction (Person) {0}, PersonnelID: {1} has been choosen.",
                    employees.Result.Name, employees.Result.Tag);
            }
            if (employees.Result.Ptr <= 0)
            {
                Message.Show(owner, Strings.List[2], Strings.List[69], string.Empty);
                return new InternalCard();
            }

            host.GetSetRadnikPodatak(input, employees.Result.Ptr, RapInternalCard);
            return RapInternalCard;
        }
    }
}
