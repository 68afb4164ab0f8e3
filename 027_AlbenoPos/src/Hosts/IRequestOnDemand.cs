/*
 * Contract for on-demand requests: Request for all listeners, RequestSingle for one listener by
 * byte id, both returning a bool result.
 */
namespace Albeno.Pos.Hosts
{
    internal interface IRequestOnDemand
    {
        bool Request();
        bool RequestSingle(byte id);
    }
}
