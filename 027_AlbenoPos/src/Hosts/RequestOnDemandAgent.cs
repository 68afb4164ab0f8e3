/*
 * Serves on-demand requests through an Agent bound to agentIp. Each call first starts the service
 * named "Albeno Pos Agent", then creates a new Agent and passes true with the request.
 */
using Albeno.Pos.Agents;

namespace Albeno.Pos.Hosts
{
    class RequestOnDemandAgent : IRequestOnDemand
    {
        private string agentIp;

        /// <summary>
        /// Only agentIp is stored; the host argument is not kept by this class.
        /// </summary>
        internal RequestOnDemandAgent(Host host, string agentIp)
        {
            this.agentIp = agentIp;
        }

        public bool Request()
        {
            // Start SCM
            Albeno.Pos.Agents.Scm.Start("Albeno Pos Agent");

            // Instance agent
            Agent agent = new Agent(agentIp);

            // Request to the server
            return agent.Request(true);
        }


        public bool RequestSingle(byte id)
        {
            // Start SCM
            Albeno.Pos.Agents.Scm.Start("Albeno Pos Agent");

            // Instance agent
            Agent agent = new Agent(agentIp);

            // Request single listener
            return agent.RequestSingle(id, true);
        }        
    }
}
