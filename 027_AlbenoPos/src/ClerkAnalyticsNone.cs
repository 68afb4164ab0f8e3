/*
 * Used when no clerk list is available. It builds a single default clerk named after the host
 * user, with Ptr -1. Show only assigns that clerk to items whose DateUser year is 2000 or earlier,
 * with no dialog, so the clerk's totals stay 0.
 */
using Albeno.Pos.Hosts;
using System.Collections.Generic;

namespace Albeno.Pos
{
    internal class ClerkAnalyticsNone : IClerkAnalytics
    {
        private IList<IClerk> clerkLists;
        private Clerk clerk = new Clerk();

        internal ClerkAnalyticsNone(Host host)
        {
            clerkLists = new List<IClerk>();


            clerk.Ptr = -1;
            clerk.NameClerk = host.User.Name;
            clerk.LastNameClerk = string.Empty;
            clerk.TotalCount = 0;
            clerk.TotalValue = 0;
            clerk.Defaultni = true;                        
            clerkLists.Add(clerk);
        }

        public IList<IClerk> ClerkLists  
        {
            get
            {
                return this.clerkLists;
        }
        }
        
        public void Show(Draft draft)
        {
           foreach (DraftItem dItem in draft.Items)
                {
                if (dItem.DateUser.Year <= 2000)
                    {
                        dItem.Clerk = clerk;
                    }
                }
        }      
    }
}
