/*
 * Declares the two on-demand request calls, one for all listeners and one for a single listener
 * chosen by a byte id, each returning a success flag.
 */
using Albeno.Pos.Agents;

namespace Albeno.Pos.Hosts
{
    interface IRequestOnDemand
    {
        bool Request();
        bool RequestSingle(byte id);
    }
}
