/*
 * Sends a receipt's set-points request to the remote service and turns the outcome into a
 * DraftPropertyItemCollection that carries a refund amount and an error. The constructor starts
 * with a null-object logger and a null-object printer, so LogResults and PrintNonFiscalReceipt can
 * be called even when ExecuteRequest never ran or stopped on unreadable JSON. ExecuteRequest
 * deserializes the stored JSON and runs LifeStartSetPointsManagers. It then replaces the logger
 * with a real one and the printer with a 30-column printout of the converted result.
 * ExecuteRequest must therefore run before LogResults and PrintNonFiscalReceipt for either of them
 * to have a real effect.
 */
using System;
using System.Text;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.StartLife;
using Albeno.StartLife.Configurations;
using Albeno.StartLife.Enums;
using Albeno.StartLife.Manage;
using Albeno.StartLife.Members;

namespace Albeno.Pos.StartLife
{
    internal class DraftStartLifeRequestCommand: IDraftApiRequestCommand
    {
        /// <summary>
        /// Serialized set-points request; it is parsed in ExecuteRequest, not in the constructor.
        /// </summary>
        private readonly string json;
        private readonly ILifeStartConfiguration configuration;
        private readonly IApiKeyDataProvider provider;
        private LifeStartSetPointsRequest request;
        private ILifeStartResult results;
        private readonly Host host;

        private IDraftApiRequestLogResults logResults;
        private IStringCollectionFormatPrint print;

        internal DraftStartLifeRequestCommand(Host host, string json, LifeStartConfigurator config)
        {
            this.host = host;
            this.json = json;
            configuration = config.LifeStartConfiguration;
            provider = config.ApiKeyProvider;
            logResults = new DraftApiNullLogResults(); 
            print = new NullFormatPrintGet();
        }

        public DraftPropertyItemCollection ExecuteRequest(System.Guid receiptGuid)
        {
            // When request is null, the ?. chain below gives null for both requestId and cardno,
            // so reading them before the null check does not throw.
            request = Deserializer.OnDeserialize(json);
            var requestId = request?.requestid;
            var cardno = request?.parameters.cardno;

            if (request == null)
            {
                if (Logger.Log.IsDebugEnabled) Logger.Log.Debug("ExecuteRequest aborted, request object is null. [DraftReceiptModifierStartLifeExecutor : IDraftReceiptModifierApiRequestExecutor]");
                // The collection has no property items, only an error saying the data to send is
                // not in a correct format.
                return new DraftPropertyItemCollection { Error = new Errors("Poziv servisu obustavljen. Podaci za slanje nisu u korektnom formatu.") };
            }
   
            var lifeStartGetSetPointsRequest = new LifeStartSetPointsManagers(request, configuration, provider);
            results = lifeStartGetSetPointsRequest.Results();
            logResults = new DraftApiStartLifeLogResults(host, json, results, cardno, receiptGuid);
            // The printout gets the converted response, tagged with the card number from the
            // request. If conversion throws, it gets the converter's default Error response
            // instead.
            print = new LifeStartFormatPrintSet(LifeStartResponseConverter.Convert(results, cardno), 30);


            if (Logger.Log.IsDebugEnabled) Logger.Log.Debug($"ExecuteRequest results on requestId: {requestId} ===> results.LifeStartStatus:{results.LifeStartStatus}, results.Description:{results.Description}");

            // On partial success, only a negative WarningroundAmount produces an error. Its
            // absolute value is shown as the amount to hand back, while the property item keeps
            // the signed value. For example, -150.5 is shown as 150.50 and stored as -150.5.
            if (results.LifeStartStatus == LifeStartStatusType.OkPartial)
            {
                if (Logger.Log.IsWarnEnabled) Logger.Log.Warn($"Partial ok while attempting to retrieve RequestManage SetPoints on StartLifeManage. RequestId:{results.Response.Requestid}, WarningLifeAmount:{results.Response.WarningLifeAmount}, WarningroundAmount:{results.Response.WarningroundAmount}");
                if (results.Response.WarningroundAmount < 0m) //dozvoljen iznos premasen
                {
                    var error = new Errors("START LIFE SERVIS UPOZORENJE!!!" + Environment.NewLine +
                                           Environment.NewLine + "Prekoračen je maksimalni dozvoljeni iznos" +
                                           Environment.NewLine + Environment.NewLine +
                                           Environment.NewLine + "VRATITE KUPCU NOVAC U IZNOSU:" +
                                           Environment.NewLine +
                                           Math.Abs(results.Response.WarningroundAmount).ToString("N2",
                                               Formats.Digits.LocalFull));
                    // Ptr carries the status as an integer, and StartLifeAmountRefundFactory picks
                    // a refunder from this number.
                    error.Ptr = (int)results.LifeStartStatus;

                    var pItemCollection = new DraftPropertyItemCollection();
                    pItemCollection.AddItem(DraftPropertyType.StartLifeAmountRefund, new DraftPropertyItem(DraftPropertyType.StartLifeAmountRefund, results.Response.WarningroundAmount));
                    pItemCollection.Error = error;

                    return pItemCollection;
                }

                // A partial result without an overrun returns an empty collection with no error.
                return new DraftPropertyItemCollection();
            }

            if (results.LifeStartStatus == LifeStartStatusType.Ok)
            {
                if (Logger.Log.IsWarnEnabled) Logger.Log.Warn($"Status type: Ok while attempting to retrieve RequestManage SetPoints on StartLifeManage. RequestId:{results.Response.Requestid}");
                return new DraftPropertyItemCollection();
            }

            // Warning, Repeat and every other status that is not Ok or OkPartial fall through to
            // the same error result. These two lines only add a more specific log entry.
            if (results.LifeStartStatus == LifeStartStatusType.Warning && Logger.Log.IsWarnEnabled) Logger.Log.Warn("Warning while attempting to retrieve RequestManage SetPoints on StartLifeManage. Transaction repeated");
            if (results.LifeStartStatus == LifeStartStatusType.Repeat && Logger.Log.IsWarnEnabled) Logger.Log.Warn("Warning while attempting to retrieve RequestManage SetPoints on StartLifeManage. OPTIMISTIC_CONCURRENCY Optimistična kontrola poklapanja-OKP(druga transakcija je promenila stanje kartice)");
            if (Logger.Log.IsWarnEnabled) Logger.Log.Warn($"An error (invalid status) occured while attempting to retrieve RequestManage SetPoints on StartLifeManage. Description: {results.Description}");

            // The UNHANDLED_EXCEPTION response code replaces the service description with a fixed
            // "service not available" text. For any other code, the description itself is shown.
            var error_ = new Errors(results.Response.ResponseCodes == LifeStartResponseCodes.UNHANDLED_EXCEPTION ? "SERVIS NIJE DOSTUPAN." : results.Description);
            error_.Ptr = (int)results.LifeStartStatus;
            return new DraftPropertyItemCollection { Error = error_ };
        }

        public void LogResults()
        {
            logResults.LogResults();
        }
        
        public void PrintNonFiscalReceipt(IFiscal fiscal)
        {
            var printString = print.Print();
            // The fiscal device is not called when there are no lines to print.
            if(printString.Count == 0) return;
            fiscal.PrintNonFiscalReceipt(null, printString);
        }
    }
}
