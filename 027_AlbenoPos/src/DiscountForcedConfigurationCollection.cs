/*
 * Typed list of forced-discount configurations built on CollectionBase, with lookup by position or
 * by Pk_Id.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Albeno.Pos
{
    internal class DiscountForcedConfigurationCollection : CollectionBase
    {
        public void Add(DiscountForcedConfiguration item)
        {
            // Null items are silently ignored, so Count includes only real entries.
            if (item != null)
            {
                List.Add(item);
            }
        }
        public DiscountForcedConfiguration this[int index]
        {
            get
            {
                // An index that is negative, or at or past Count, returns null instead of
                // throwing.
                if (index > -1 && index < List.Count)
                    return (DiscountForcedConfiguration)List[index];
                else
                    return null;
            }
        }

        public DiscountForcedConfiguration GetForcedConfiguration(int pkid)
        {
            DiscountForcedConfiguration forcedConfiguration = null;
            // A linear scan that returns the first match, so later entries with a duplicate id are
            // never found; no match gives null.
            foreach (DiscountForcedConfiguration item in this)
            {
                if (item.Pk_Id == pkid)
                {
                    forcedConfiguration = item;
                    break;
                }
            }
            return forcedConfiguration;
        }
    }
}
