using System.Collections.Generic;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Picks the clerk (sales person) of the receipt's new lines (those with no user date); the
    /// lines keep the default clerk when the cashier leaves without choosing.
    /// </summary>
    class Clerks : ChoiceDialog
    {
        private readonly IList<IClerk> clerkLists;
        private readonly Draft draft;

        public Clerks(Host host, IList<IClerk> clerkLists, Draft draft)
        {
            this.clerkLists = clerkLists;
            this.draft = draft;
            this.Text = host.User.Name;
            foreach (IClerk clerk in clerkLists)
            {
                AddChoice(clerk.Ptr.ToString(), string.Format("{0}  {1} {2}", clerk.IdClerk, clerk.NameClerk, clerk.LastNameClerk));
            }
        }

        protected override void OnClosed(System.EventArgs e)
        {
            if (Result == ThreeStateResultType.Ok && SelectedCode != null)
            {
                foreach (IClerk clerk in clerkLists)
                {
                    if (clerk.Ptr.ToString() != SelectedCode)
                    {
                        continue;
                    }
                    foreach (DraftItem item in draft.Items)
                    {
                        if (item.DateUser.Year <= 2000)
                        {
                            item.Clerk = clerk;
                        }
                    }
                }
            }
            base.OnClosed(e);
        }
    }
}
