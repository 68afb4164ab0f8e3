/*
 * Builds the set-points request for a receipt from host state and the amounts passed in, and
 * serializes it to JSON. The constructor captures shop, POS, cashier, currency and chain id once.
 * SetPointsRequest fills the single request object with the card number, the bill number and the
 * sign-adjusted amounts. GetSetPointsRequest returns that same object, so it holds data only after
 * SetPointsRequest has run.
 */
using System;
using System.Text;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.StartLife.Formats;
using Albeno.StartLife.Members;
using Newtonsoft.Json;

namespace Albeno.Pos.StartLife
{
    class SetPointsRequestBuilder : ISetPointsRequestBuilder
    {
        private readonly LifeStartSetPointsRequest lifeStartSetPointsRequest;
        private readonly int shopid;
        private readonly string shopname;
        private readonly int posno;
        private readonly string cashierid;
        private readonly string cashiername;
        private readonly string currency;
        private readonly short chainid;
        private readonly Host host;

        internal SetPointsRequestBuilder(Host host)
        {
            lifeStartSetPointsRequest = new LifeStartSetPointsRequest();
            this.host = host;
            chainid = SCO.Converter.Convert2Short(host.User.Point.StaticItems.GetString(StaticItemType.StartLifeChainId));
            shopid = host.User.Point.Sector.Id;
            shopname = host.User.Point.Sector.Name;
            posno = host.PosNumber;
            cashierid = host.User.Id;
            cashiername = host.User.Name;
            currency = host.User.Point.Sector.Unit.CurrencyDisplayShortName;
        }

        public void SetPointsRequest(int multiply, IGetBufferDiscountPerformerParameter buffer, decimal billtotal, decimal totalamount, decimal roundamount)
        {
            // The request id is the buffer's Tag, not a newly generated id.
            var batchId = buffer.Tag;

            var Ilstf = new LifeStartDataFormatter();

            // multiply scales all three amounts before formatting; for example, multiply -1 with
            // billtotal 100 formats -100. billno joins the POS number and the receipt, so POS 3
            // and receipt 125 give "3-125".
            var child = new ChildParametersSet
                             {
                                 cardno = buffer.Buffer,
                                 cashierid = cashierid,
                                 cashiername = cashiername,
                                 currency = currency,
                                 datetime = Ilstf.DateFormat(DateTime.Now),
                                 billno = string.Format(@"{0}-{1}", host.PosNumber, host.User.Point.Receipt),
                                 billtotal = Ilstf.DecimalFormat(billtotal * multiply),
                                 totalamount = Ilstf.DecimalFormat(totalamount * multiply),
                                 roundamount = Ilstf.DecimalFormat(roundamount * multiply)
                             };

            lifeStartSetPointsRequest.requestid = batchId;
            lifeStartSetPointsRequest.chainid = chainid;
            lifeStartSetPointsRequest.shopid = shopid;
            lifeStartSetPointsRequest.shopname = shopname;
            lifeStartSetPointsRequest.posno = posno;
            lifeStartSetPointsRequest.parameters = child;

            if(Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("SetPointsRequest method has been executed. buffer: {0}, billNo: {1}, requestId: {2}", buffer, child.billno, batchId);
        }

        public LifeStartSetPointsRequest GetSetPointsRequest()
        {
            return lifeStartSetPointsRequest;
        }

        public string GetSetPointsRequestSerialized()
        {
            try
            {
                return JsonConvert.SerializeObject(lifeStartSetPointsRequest, Formatting.None);
            }
            catch (Exception ex)
            {
                // A serialization failure is logged and yields an empty string, so callers have to
                // treat empty text as "no request".
                if(Logger.Log.IsErrorEnabled) Logger.Log.Error("SetPointsRequestBuilder Exception has been thrown on GetSetPointsRequestSerialized() method. jsnReq is string.Empty>>", ex); 
                return string.Empty;
            }
        }
    }
}
