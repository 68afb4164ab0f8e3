/*
 * Assigns clerks to draft items and totals their sales. Show gives the default clerk to items
 * whose DateUser year is 2000 or earlier and opens the Clerks dialog over the draft. It then adds
 * each such item's count and value to the clerk whose Ptr matches the item's Clerk at that point.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using System.Collections.Generic;
using System.Linq; 
using System.Windows.Forms;

namespace Albeno.Pos
{
    internal class ClerkAnalytics : IClerkAnalytics
    {
        private IList<IClerk> clerkLists;
        private readonly Host host;
        IWin32Window owner;
        public ClerkAnalytics(Host host, IList<IClerk> clerkLists)
        {
            this.clerkLists = clerkLists;
            this.host = host;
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
            IClerk clerkDefault = clerkLists.FirstOrDefault(x => x.Defaultni);

            foreach (DraftItem dItem in draft.Items) 
                {
                     if (dItem.DateUser.Year <= 2000)
                            {
                                dItem.Clerk = clerkDefault;
                            }
                }

            using (Clerks clerk = new Clerks(host, clerkLists, draft))
                {
                        clerk.ShowDialog(owner);                  
                }

             foreach (DraftItem dItem in draft.Items) 
                {
                     if (dItem.DateUser.Year <= 2000)
                            {
                                // ToList is what runs the Select, whose lambda does the adding.
                                // Each matching clerk gains Count and Count × Price, so 2 × 150
                                // adds 2 and 300. Totals are never reset here, so repeated calls
                                // accumulate.
                                clerkLists.Where(p => p.Ptr == dItem.Clerk.Ptr).Select(u => { u.TotalCount += dItem.Count; u.TotalValue += dItem.Count * dItem.Price; return u; }).ToList();

                             }
                }
        }
    }
}
