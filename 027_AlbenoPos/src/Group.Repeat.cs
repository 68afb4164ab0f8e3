/*
 * Models a named group with a quick number and its own shortcuts, plus a list of such groups.
 * GroupCollection.Add keeps Quicks, keyed by quick number, in step with the list by storing each
 * group's position.
 */
using System.Collections;

namespace Albeno.Pos
{
    public class Group
    {
        #region Fields (3) 

        public string Name;
        public int Quick;
        public ShortcutCollection Shortcuts = new ShortcutCollection();

        #endregion Fields 

        #region Constructors (1) 

        public Group(string name, int quick)
        {
            Name = name;
            Quick = quick;
        }

        #endregion Constructors 
    }

    public class GroupCollection : CollectionBase
    {
        #region Fields (1) 

        public SortedList Quicks = new SortedList();

        #endregion Fields 

        #region Methods (1) 

        // Public Methods (1) 

        public void Add(Group item)
        {
            // Null groups and repeated Quick numbers are ignored silently. The position is stored
            // before List.Add, so List.Count is the new group's index; for example, the third
            // group stores 2.
            if (item != null && !Quicks.Contains(item.Quick))
            {
                Quicks.Add(item.Quick, List.Count);
                List.Add(item);
            }
        }

        #endregion Methods 

        #region Properties (1) 

        public Group this[int index]
        {
            get
            {
                // Any index outside 0..Count-1 yields null instead of throwing.
                return index <= -1 || index >= List.Count ? null : (Group)List[index];
            }
        }

        #endregion Properties 
    }
}
