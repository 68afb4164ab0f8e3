/*
 * Typed list of payment orders built on CollectionBase. Add silently drops null, and the indexer
 * returns null for an out-of-range index instead of throwing.
 */
namespace Albeno.Pos.UI.Forms
{
    using System;
    using System.Collections;

    internal class HUB3AccountCollection : CollectionBase
    {
        // Methods
        public void Add(HUB3Account item)
        {
            if (item != null)
            {
                base.List.Add(item);
            }
        }

        public void HeaderIdSetter(long pkid, HUB3Account hub3Account)
        {
            hub3Account.HeaderId = pkid;
        }

        public void RedniBrojSetter(long pkid, HUB3Account hub3Account)
        {
            // In the default unchecked context, a long above int.MaxValue wraps to a different int
            // here.
            hub3Account.RedniBroj = (int)pkid;
        }

        // Properties
        public HUB3Account this[int index]
        {
            get
            {
                if ((index > -1) && (index < base.List.Count))
                {
                    return (HUB3Account)base.List[index];
                }
                return null;
            }
        }
    }
}
