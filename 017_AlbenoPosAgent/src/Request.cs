/*
 * Holds an id fixed at construction and a session Guid that stays empty unless set.
 */
using System;

namespace Albeno.Pos.Agent
{
	public class Request
	{
		private readonly int id;
		private Guid session = Guid.Empty;

		public Request(int id)
		{
			this.id = id;
		}

		public int Id
		{
			get { return id; }
		}

		public Guid Session
		{
			get { return session; }
			set { session = value; }
		}
	}
}
