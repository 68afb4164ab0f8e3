/*
 * Sends a points request to the life start service for a receipt whose amounts go out negated,
 * then turns the service status into a receipt modifier result, which can later be logged or
 * printed. The constructor snapshots shop, POS, cashier, currency and chain values from the host.
 * It also reads the card number, request id and referenced bill number from the API item
 * collection. ExecuteRequest builds the request through PrepareRequest, calls the set-points
 * manager, and stores the request, result and receipt id in fields. LogResults and
 * PrintNonFiscalReceipt read those fields, so they belong after ExecuteRequest.
 */
namespace Albeno.Pos.StartLife
{
    using Albeno.Pos.ApiComponent;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.ProfitApp;
    using Albeno.Pos.SCO;
    using Albeno.StartLife;
    using Albeno.StartLife.Configurations;
    using Albeno.StartLife.Enums;
    using Albeno.StartLife.Formats;
    using Albeno.StartLife.Manage;
    using Albeno.StartLife.Members;
    using log4net;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Specialized;
    using System.Data.SqlClient;    

    internal class BacksReceiptModifierStartLifeExecutor : IDraftReceiptModifierApiRequestExecutor
    {
        /// <summary>
        /// Every amount sent is multiplied by this factor, so a bill total of 120.50 goes out as
        /// -120.50 and a negative total goes out positive.
        /// </summary>
        private const int multiply = -1;

        /// <summary>
        /// Set by ExecuteRequest, then serialized or passed to the host by LogResults.
        /// </summary>
        private LifeStartSetPointsRequest request;
        private IApiKeyDataProvider provider;
        private ILifeStartConfiguration lifeStartConfiguration;

        private readonly Host host;
        /// <summary>
        /// Service result from the last ExecuteRequest; LogResults and PrintNonFiscalReceipt both
        /// read it without setting it themselves.
        /// </summary>
        private ILifeStartResult results;
        /// <summary>
        /// Card number read in the constructor; it is sent as cardno and passed along with the
        /// converted response when logging and printing.
        /// </summary>
        private string _bufferNo;

        private readonly decimal billtotal;
        private readonly decimal totalamount;
        private readonly decimal roundamount;
        private readonly int shopid;
        private readonly string shopname;
        private readonly int posno;
        private readonly string cashierid;
        private readonly string cashiername;
        private readonly string currency;
        private readonly short chainid;
        /// <summary>
        /// Starts as Guid.Empty and takes the real receipt id only when ExecuteRequest runs, so
        /// LogResults called before that would pass an empty id to the host.
        /// </summary>
        private Guid receiptGuid_ID;

        private readonly string requestId;
        private readonly string billNoRefunds;
       

        internal BacksReceiptModifierStartLifeExecutor(BacksOnInsertApiItemCollection backsOnInsertApi, decimal billtotal, decimal totalamount, 
            decimal roundamount, Host host, LifeStartConfigurator config) 
        {                     
            // The chain id is stored as a string static item and converted to short here; how a
            // missing or non-numeric value is handled is decided inside Converter.
            chainid = Converter.Convert2Short(host.User.Point.StaticItems.GetString(StaticItemType.StartLifeChainId));
            shopid = host.User.Point.Sector.Id;
            shopname = host.User.Point.Sector.Name;
            posno = host.PosNumber;
            cashierid = host.User.Id;
            cashiername = host.User.Name;
            currency = host.User.Point.Sector.Unit.CurrencyDisplayShortName;
            // The card number, refund request id and referenced bill number all come from the same
            // item collection, each looked up by its own type.
            _bufferNo = backsOnInsertApi.GetString(BacksOnInsertApiType.StartLife);

            this.billtotal = billtotal;
            this.totalamount = totalamount;
            this.roundamount = roundamount;
            this.host = host;
            this.receiptGuid_ID = Guid.Empty;

            lifeStartConfiguration = config.LifeStartConfiguration;
            provider = config.ApiKeyProvider;

            requestId = backsOnInsertApi.GetString(BacksOnInsertApiType.StartLifeRefundsRequestId);
            billNoRefunds = backsOnInsertApi.GetString(BacksOnInsertApiType.BillNoRefunds);            
        }

        private LifeStartSetPointsRequest PrepareRequest()
        {
            ILifeStartDataFormatter formatter = new LifeStartDataFormatter();

            ChildParametersSet parametersSets = new ChildParametersSet();            

            parametersSets.cardno = _bufferNo;
            parametersSets.refbillno = billNoRefunds;
            parametersSets.cashierid = cashierid;
            parametersSets.cashiername = cashiername;
            parametersSets.currency = currency;
            // The timestamp is taken when the request is built, not when the executor is
            // constructed.
            parametersSets.datetime = formatter.DateFormat(DateTime.Now);
            // The bill number joins the POS number and the host's current receipt value, read at
            // build time, e.g. POS 3 and receipt 1542 give "3-1542".
            parametersSets.billno = string.Format("{0}-{1}", host.PosNumber, host.User.Point.Receipt);
            // Each of the three amounts is negated before formatting; see multiply.
            parametersSets.billtotal = formatter.DecimalFormat(billtotal * multiply);
            parametersSets.totalamount = formatter.DecimalFormat(totalamount * multiply);
            parametersSets.roundamount = formatter.DecimalFormat(roundamount * multiply);

            LifeStartSetPointsRequest request =
                new LifeStartSetPointsRequest
                {                    
                    requestid = requestId,
                    chainid = chainid,                    
                    shopid = shopid,                    
                    shopname = shopname,                    
                    posno = posno,
                    parameters = parametersSets                  
                };

            return request;
        }

        public ReceiptModifierApiRequestError ExecuteRequest(Guid receiptGuid)
        {
            receiptGuid_ID = receiptGuid;

            request = PrepareRequest();

            if (request == null)
            {
                Logger.Log.Debug("ExecuteRequest aborted, request object is null. [DraftReceiptModifierStartLifeExecutor : IDraftReceiptModifierApiRequestExecutor]");
                return new ReceiptModifierApiRequestError(new Errors("Poziv servisu obustavljen. Podaci za slanje nisu u korektnom formatu."));
            }

            // A missing request id stops the call before the manager is created; the request built
            // above is kept in the field but never sent.
            if (string.IsNullOrEmpty(requestId))
            {
                Logger.Log.Debug("ExecuteRequest aborted, requestId string null or empty. [DraftReceiptModifierStartLifeExecutor : IDraftReceiptModifierApiRequestExecutor]");
                return new ReceiptModifierApiRequestError(new Errors("Poziv servisu obustavljen. Podaci za slanje nisu u korektnom formatu. (requestId)"));
            }

            // The manager receives the request, configuration and API key provider; its Results
            // supplies the status, description and response that the branches below read.
            LifeStartSetPointsManagers manage = new LifeStartSetPointsManagers(request, lifeStartConfiguration, provider);

            results = manage.Results();
            
            string requestId_local = request.requestid;
            _bufferNo = request.parameters.cardno;

            Logger.Log.Debug($"ExecuteRequest results on requestId: {requestId_local} ===> results.LifeStartStatus:{results.LifeStartStatus}, results.Description:{results.Description}");

            // A partial success only carries a property when the warning round amount is negative,
            // e.g. -0.40 is attached as StartLifeAmountRefund; zero or positive amounts return the
            // same bare result as Ok.
            if (results.LifeStartStatus == LifeStartStatusType.OkPartial)
            {
                Logger.Log.Warn($"Partial ok while attempting to retrieve RequestManage SetPoints on StartLifeManage. RequestId:{results.Response.Requestid}, WarningLifeAmount:{results.Response.WarningLifeAmount}, WarningroundAmount:{results.Response.WarningroundAmount}");

                if (results.Response.WarningroundAmount < 0)
                {
                    return new ReceiptModifierApiRequestError(new DraftPropertyItem(DraftPropertyType.StartLifeAmountRefund, results.Response.WarningroundAmount));
                }
                else
                {
                    return new ReceiptModifierApiRequestError();
                }               
            }
            else if (results.LifeStartStatus == LifeStartStatusType.Ok)
            {
                Logger.Log.Warn($"Status type: Ok while attempting to retrieve RequestManage SetPoints on StartLifeManage. RequestId:{results.Response.Requestid}");    
                return new ReceiptModifierApiRequestError();
            }
            else if (results.LifeStartStatus == LifeStartStatusType.Repeat)
            {
                Logger.Log.Warn("Warning while attempting to retrieve RequestManage SetPoints on StartLifeManage. Transaction repeated");                
            }          

            // Reached for Repeat and for every status other than Ok and OkPartial; the service
            // description becomes the error text.
            Logger.Log.Warn($"An error (invalid status) occured while attempting to retrieve RequestManage SetPoints on StartLifeManage. Description: {results.Description}");
            return new ReceiptModifierApiRequestError(new Errors(results.Description));
        }

        public Errors LogResults(SqlCommand command)
        {            
            // Any exception while mapping the status is swallowed and the status becomes Null,
            // which sends the outcome down the protocol-error branch.
            ApiResponseStatusType ApiResponseStatus;
            try { 
                ApiResponseStatus = LifeStartResponseConverter.ConvertLifeStartResponseStatusType(results.LifeStartStatus);
            } catch { 
                ApiResponseStatus = ApiResponseStatusType.Null;
            }

            if (ApiResponseStatus == ApiResponseStatusType.Ok || ApiResponseStatus == ApiResponseStatusType.OkPartial)
            {
                LifeStartResponse apiResponse = LifeStartResponseConverter.Convert(results, _bufferNo);
                // Successful and partial results go to InsertPosStartLife with the caller's
                // SqlCommand, the stored receipt id and the request object itself.
                return host.InsertPosStartLife(command, receiptGuid_ID, apiResponse, request);
            }
            else
            {
                string jsonResponse;
                string jsonRequest;

                // Request and response are serialized in separate try blocks so a failure in one
                // still lets the other be logged; a failed side is recorded as an empty string.
                try
                {
                    jsonRequest = JsonConvert.SerializeObject(request, Newtonsoft.Json.Formatting.None);
                }
                catch (Exception ex)
                {
                    jsonRequest = string.Empty;
                    Logger.Log.Warn("Error while attempting to serialize request object GetPointsResult. Empty string will be logged as request!");
                    Logger.Log.Error("Exception details: ", ex);
                }

                try
                {
                    jsonResponse = JsonConvert.SerializeObject(results.Response, Newtonsoft.Json.Formatting.None);
                }
                catch (Exception ex)
                {
                    jsonResponse = string.Empty;
                    Logger.Log.Warn("Error while attempting to serialize response object GetPointsResult. Empty string will be logged as response!");
                    Logger.Log.Error("Exception details: ", ex);
                }                            

                // The protocol error row gets the mapped status, Null included, and the host's
                // Errors is returned to the caller unchanged.
                return host.InsertPosInsertApiProtocolError(command, receiptGuid_ID, jsonRequest, jsonResponse, ApiProtocolLogType.StartLifeApi, _bufferNo, ApiResponseStatus);
            }
        }

        public StringCollection PrintNonFiscalReceipt()
        {
            // Converts the stored result together with the card number and hands it to the print
            // formatter along with the value 30; the formatter's lines are returned.
            IStringCollectionFormatPrint printSet = new LifeStartFormatPrintSet(LifeStartResponseConverter.Convert(results, _bufferNo), 30);
            return printSet.Print();
        }
    }
}
