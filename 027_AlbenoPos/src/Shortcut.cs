/*
 * Shortcut records, plus a collection that keeps each Quick value unique and indexes shortcuts by
 * it.
 */
namespace Albeno.Pos
{
    using System;
    using System.Collections;

    public class Shortcut
    {
        public string Name;
        public int Ptr;
        public int Quick;
        public bool Service;

        public Shortcut(int ptr, string name, int quick, bool service)
        {
            this.Name = name;
            this.Ptr = ptr;
            this.Quick = quick;
            this.Service = service;
        }
    }

    public class ShortcutCollection : CollectionBase
    {
        /// <summary>
        /// Maps each Quick value to the list position it had when it was added.
        /// </summary>
        public SortedList Quicks = new SortedList();

        public void Add(Shortcut item)
        {
            // A null item, or one whose Quick is already present, is ignored without error, so the
            // first shortcut with a given Quick wins.
            if ((item != null) && !this.Quicks.Contains(item.Quick))
            {
                this.Quicks.Add(item.Quick, this.List.Count);
                this.List.Add(item);
            }
        }

        public Shortcut this[int index]
        {
            get
            {
                if ((index <= -1) || (index >= this.List.Count))
                {
                    return null;
                }
                return (Shortcut) this.List[index];
            }
        }
    }
}
