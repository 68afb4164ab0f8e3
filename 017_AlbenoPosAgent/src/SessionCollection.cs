/*
 * Typed list of sessions: Add ignores null, and the indexer returns null rather than throwing for
 * an out-of-range index.
 */
using System.Collections;

namespace Albeno.Pos.Agent
{
	public class SessionCollection : CollectionBase
	{
		public SessionCollection()
		{
		}

		public void Add(Session item)
		{
			if (item != null)
				List.Add(item);
		}

		public Session this[int index]
		{
			get
			{
				if (index > -1 && index < List.Count)
					return (Session) List[index];
				else
					return null;
			}
		}
	}
}
