/*
 * Defines a named group with a quick number and shortcuts, and a collection that refuses null
 * groups and repeated quick numbers. Quicks maps each accepted quick number to the list index it
 * was added at. SortedList keeps the keys ascending, so adding quicks 5 then 2 gives the entries
 * 2→1 and 5→0.
 */
using System;
using System.Collections;

namespace Albeno.Pos
{
    public class Group
    {
        public string Name;
        public int Quick;
        public ShortcutCollection Shortcuts;

        public Group(string name, int quick)
        {
            this.Shortcuts = new ShortcutCollection();

            this.Name = name;
            this.Quick = quick;
        }
    }

    public class GroupCollection : System.Collections.CollectionBase
    {
        public void Add(Group item)
        {
            if (item != null)
            {
                if (!Quicks.Contains(item.Quick))
                {
                    Quicks.Add(item.Quick, List.Count);

                    List.Add(item);
                }
            }
        }

        public Group this[int index]
        {
            get
            {
                // Returns null for any index outside 0..Count-1 rather than throwing.
                if (index > -1 && index < List.Count)
                {
                    return (Group)List[index];
                }
                else
                {
                    return null;
                }
            }
        }

        public SortedList Quicks = new SortedList();
    }
}
