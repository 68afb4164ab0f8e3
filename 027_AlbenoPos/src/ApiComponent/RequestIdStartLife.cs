/*
 * Produces a new request id on each call by delegating to LifeStartRequestIdGuid.
 */
using Albeno.StartLife.Formats;

namespace Albeno.Pos.ApiComponent
{
    public class RequestIdStartLife : IRequestId
    {
        public string Generate()
        {
            string value = new LifeStartRequestIdGuid().Generate();
            return value;
        }
    }
}
