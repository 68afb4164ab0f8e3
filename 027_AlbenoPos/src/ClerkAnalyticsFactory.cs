/*
 * Fills a clerk list through host.GetClerks. Only status 1 gives ClerkAnalytics over that list;
 * any other status gives ClerkAnalyticsNone with the host user as the only clerk.
 */
using Albeno.Pos.Hosts;
using System.Collections.Generic;

namespace Albeno.Pos
{
    internal class ClerkAnalyticsFactory
    {
        internal static IClerkAnalytics Create(Host host)
        {
            IList<IClerk> clerkLists = new List<IClerk>();

            int getClerksStatus = host.GetClerks(clerkLists);

            if (getClerksStatus == 1)
            {
                return new ClerkAnalytics(host, clerkLists);
            }
            else
            {
                return new ClerkAnalyticsNone(host);
            }
        }
    }
}
