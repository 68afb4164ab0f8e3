/*
 * Picks the request id source: a null response or a TokenPostFirst request gets an empty id, and
 * every other request type gets a freshly generated one.
 */
namespace Albeno.Pos.ProfitApp
{ 
    class RequestIdGeneratorFactory
    {
        internal IRequestIdGenerator Create(ProfitAppResponseOnBacks profitAppOnBacks)
        {
            if(profitAppOnBacks == null)
                return new RequestIdGeneratorNull();

            switch (profitAppOnBacks.AppRequestType)
            {
                case ProfitAppRequestType.TokenPostFirst: return new RequestIdGeneratorNull();
                default: return new RequestIdGenerator();
            }
        }

    }//class
}
