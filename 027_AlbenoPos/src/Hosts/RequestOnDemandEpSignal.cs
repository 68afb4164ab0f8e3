/*
 * Serves on-demand requests by creating a new PrenosPodatakaEpSignal for each call and passing it
 * the host and a list of ids.
 */
using Albeno.Pos.Agents;
using System.Collections.Generic;

namespace Albeno.Pos.Hosts
{
    class RequestOnDemandEpSignal : IRequestOnDemand
    {
        private Host host;

        internal RequestOnDemandEpSignal(Host host)
        {
            this.host = host;
        }

        public bool Request()
        {
            PrenosPodatakaEpSignal prenosPodatakaEpSignal = new PrenosPodatakaEpSignal();
            // Request sends the fixed ids 5, 6, 7 and 8 in that order.
            return prenosPodatakaEpSignal.Caller(host, new List<int> { 5, 6, 7, 8 });
        }


        public bool RequestSingle(byte id)
        {
            PrenosPodatakaEpSignal prenosPodatakaEpSignal = new PrenosPodatakaEpSignal();
            // The byte id widens to int and is sent as a one-element list.
            return prenosPodatakaEpSignal.Caller(host, new List<int> { id });
        }    
    }
}
