/*
 * Assigns clerks to the items of a draft and keeps per-clerk totals. ClerkAnalyticsFactory asks
 * the host for the clerk list, and returns ClerkAnalytics, which shows the Clerks dialog, only
 * when that call returns 1. Otherwise ClerkAnalyticsNone assigns a single clerk built from the
 * current user's name.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.Price;
using Albeno.Pos.UI.Forms;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Albeno.Pos
{
    internal class Clerk : IClerk
    {
        public int Ptr { get; set; }
        public string IdClerk { get; set; }
        public string NameClerk { get; set; }
        public string LastNameClerk { get; set; }
        public decimal TotalValue { get; set; }
        public decimal TotalCount { get; set; }
        public bool Defaultni { get; set; }
        public Errors Error { get; set; }
    }

    internal class ClerkAnalyticsFactory
    {
        internal static IClerkAnalytics Create(Host host)
        {
            IList<IClerk> clerkLists = new List<IClerk>();
            int no = host.GetClerks(clerkLists);
            if (no == 1)
                return new ClerkAnalytics(host, clerkLists);
            return new ClerkAnalyticsNone(host);
        }
    }

    internal class ClerkAnalytics : IClerkAnalytics
    {
        private IList<IClerk> clerkLists;
        private readonly Host host;
        private System.Windows.Forms.IWin32Window owner;

        public ClerkAnalytics(Host host, IList<IClerk> clerkLists)
        {
            this.clerkLists = clerkLists;
            this.host = host;
        }

        public IList<IClerk> ClerkLists
        {
            get { return clerkLists; }
        }

        public void Show(Draft draft)
        {
            // Items whose DateUser year is 2000 or earlier get the default clerk before the dialog
            // opens; FirstOrDefault gives null when no clerk is marked default.
            IClerk clerkDef = clerkLists.FirstOrDefault(x => x.Defaultni);
            foreach (DraftItem dItem in draft.Items)
            {
                if (dItem.DateUser.Year <= 2000)
                {
                    dItem.Clerk = clerkDef;
                }
            }
            using (Clerks frmAnalytics = new Clerks(host, clerkLists, draft))
            {
                frmAnalytics.ShowDialog(owner);
            }
            foreach (DraftItem dItem in draft.Items)
            {
                if (dItem.DateUser.Year <= 2000)
                {
                    // The Select lambda updates totals as a side effect and runs only because
                    // ToList enumerates it. An item with Count 2 and Price 3.50 adds 2 to
                    // TotalCount and 7.00 to TotalValue of each clerk with the item's Ptr. Totals
                    // are not reset, so each Show call adds again.
                    var oList = clerkLists.Where(p => p.Ptr == dItem.Clerk.Ptr).Select(u =>
                    {
                        u.TotalCount += dItem.Count;
                        u.TotalValue += dItem.Count * dItem.Price;
                        return u;
                    }).ToList();
                }

            }



        }
    }

    internal class ClerkAnalyticsNone : IClerkAnalytics
    {
        private IList<IClerk> clerkLists;
        private Clerk clerk = new Clerk();
        internal ClerkAnalyticsNone(Host host)
        {
            clerkLists = new List<IClerk>();
            // The single clerk gets Ptr -1, the logged-in user's name and the default flag; Show
            // here opens no dialog, and its totals stay 0.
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
            get { return this.clerkLists; }
        }
        public void Show(Draft draft)
        {
            foreach (DraftItem item in draft.Items)
            {
                if (item.DateUser.Year <= 2000)
                {
                    item.Clerk = this.clerk;
                }
            }
        }
    }
}
