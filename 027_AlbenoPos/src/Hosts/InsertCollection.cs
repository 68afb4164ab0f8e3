/*
 * Typed list of Insert items that skips null additions and returns null, instead of throwing, for
 * an index outside the list.
 */
using System;
using System.Collections;

namespace Albeno.Pos.Hosts
{
  internal class InsertCollection : CollectionBase
  {

    public void Add(Insert item)
    {
      if (item != null)
      {
        List.Add(item);
      }
    }
    public Insert this[int index]
    {
      get
      {
        if (index <= -1 || index >= List.Count)
        {
          return null;
        }
        else
        {
          return (Insert)List[index];
        }
      }
    }
  }
}
