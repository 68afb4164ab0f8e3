/*
 * Holds an integer id and result together with a session Guid. The constructor sets the fields
 * once, and the properties only read them.
 */
using System;

namespace Albeno.Pos.Agent
{
    public class Packet
    {
        private readonly int id;
        private readonly int result;
        private readonly Guid session;

        /// <summary>
        /// Nothing is validated: any id or result, and Guid.Empty as the session, is stored as
        /// given.
        /// </summary>
        public Packet(int id, int result, Guid session)
        {
            this.id = id;
            this.result = result;
            this.session = session;
        }

        public int Id
        {
            get
            {
                return this.id;
            }
        }

        public int Result
        {
            get
            {
                return this.result;
            }
        }

        public Guid Session
        {
            get
            {
                return this.session;
            }
        }
    }
}
