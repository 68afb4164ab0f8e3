/*
 * Typed list of API requests built on CollectionBase. Add ignores null, and GetFirstByType returns
 * the first request of a type in insertion order, or null. The read-only indexer returns null for
 * an out-of-range index instead of throwing.
 */
using System.Collections;

namespace Albeno.Pos
{
    internal class DraftApiRequestCollection : CollectionBase
    {
        public void Add(DraftApiRequest item)
        {
            if (item != null)
            {
                List.Add(item);
            }
        }

        public DraftApiRequest GetFirstByType(DraftApiRequestJsonType itemType)
        {
            foreach (DraftApiRequest item in List)
            {
                if (item.RequestType == itemType)
                {
                    return item;
                }
            }

            return null;
        }

        public DraftApiRequest this[int index]
        {
            get
            {
                if (index > -1 && index < List.Count)
                {
                    return (DraftApiRequest)List[index];
                }

                return null;
            }
        }
    }
}
