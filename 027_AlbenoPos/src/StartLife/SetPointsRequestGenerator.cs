/*
 * Wraps SetPointsRequestBuilder so the request is built in the constructor and then read back
 * either as an object or as JSON. Both methods return data from that one build, and the JSON is an
 * empty string if serialization fails.
 */
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.StartLife.Members;
using Newtonsoft.Json;

namespace Albeno.Pos.StartLife
{
    class SetPointsRequestGenerator
    {
        private readonly ISetPointsRequestBuilder _setPointsRequestBuilder;

        internal SetPointsRequestGenerator(Host host, int multiply, IGetBufferDiscountPerformerParameter buffer, decimal billtotal, decimal totalamount, decimal roundamount)
        {
            _setPointsRequestBuilder = new SetPointsRequestBuilder(host);
            _setPointsRequestBuilder.SetPointsRequest(multiply, buffer, billtotal, totalamount, roundamount);
        }

        internal LifeStartSetPointsRequest PrepareRequest()
        {
            return _setPointsRequestBuilder.GetSetPointsRequest();
        }


        internal string PrepareRequestSerialize()
        {
            return _setPointsRequestBuilder.GetSetPointsRequestSerialized();
        }
    }
}
