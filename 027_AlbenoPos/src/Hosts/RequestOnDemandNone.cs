/*
 * Request strategy that does no work and always reports success from both calls.
 */
using Albeno.Pos.Agents;

namespace Albeno.Pos.Hosts
{
    class RequestOnDemandNone : IRequestOnDemand
    {
        public bool Request()
        {
            return true;
        }


        public bool RequestSingle(byte id)
        {
            return true;
        }        
    }
}
