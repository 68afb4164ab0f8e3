/*
 * Sends returned items to the StartLife API. The constructor reads the service item id from the
 * point's static items. BacksHost then totals the backs, passes the totals to
 * BacksReceiptModifierStartLifeExecutor, runs the request with the receipt GUID, logs the results
 * through the SQL command and stores the printed slip in the insert collection.
 */
using System;
using System.Data.SqlClient;
using Albeno.Pos.Hosts;
using Albeno.Pos.Devices;
using Albeno.StartLife;
using Albeno.StartLife.Manage;
using Albeno.Pos.ApiComponent;

namespace Albeno.Pos.StartLife
{
    internal class BacksOnStartLife
    {
        private int idUsluga;
        private BackCollection backs;
        private LifeStartConfigurator config;
        private Host host;

        internal BacksOnStartLife(BackCollection backs, LifeStartConfigurator config, Host host)
        {
            idUsluga = host.User.Point.StaticItems.GetInteger(StaticItemType.StartLifeIdUsluga);
            this.backs = backs;
            this.config = config;
            this.host = host;
        }

        internal Errors BacksHost(BacksOnInsertApiItemCollection backsOnInsertApi, SqlCommand command)
        {
            decimal billTotal = 0;
            decimal roundamount = 0;
            decimal totalamount = 0;
            Errors err = null;

            // Each non-zero line adds its total to billTotal, rounded to two places away from
            // zero: 3 × 0.335 = 1.005 becomes 1.01. A line whose Ptr equals idUsluga also goes to
            // roundamount and is kept out of totalamount. Other lines reach totalamount only when
            // they are StartLife discount items with ValueBool set.
            foreach (Back item in this.backs)
            {
                if (item.Count == 0)
                {
                    continue;
                }
                billTotal += decimal.Round(item.Count * item.PriceOff, 2, MidpointRounding.AwayFromZero);                
                if (item.Ptr == this.idUsluga)
                {
                    roundamount += decimal.Round(item.Count * item.PriceOff, 2, MidpointRounding.AwayFromZero);
                    continue;
                }
                if (item.BackProperty.ItemType == DraftPropertyType.StartLifeDiscountItem && item.BackProperty.ValueBool)
                {
                    totalamount += decimal.Round(item.Count * item.PriceOff, 2, MidpointRounding.AwayFromZero);
                }
            }
            if (Albeno.Pos.Logger.Log.IsInfoEnabled)
            {
                Albeno.Pos.Logger.Log.InfoFormat("Calculating parameters on BacksHost method [BacksOnStartLife]. billTotal={0}, roundamount={1}, totalamount={2}", billTotal, roundamount, totalamount);
            }
            IDraftReceiptModifierApiRequestExecutor backsStartLifeRequest = new BacksReceiptModifierStartLifeExecutor(backsOnInsertApi, billTotal, totalamount, roundamount, host, this.config);

            ReceiptModifierApiRequestError exErr = backsStartLifeRequest.ExecuteRequest(this.backs.GuidReceiptBacksNew);
            // A request error is returned with Ptr -36, and then nothing is logged through the
            // command and no slip is added.
            if (exErr.ExecuteRequestError != null)
            {
                if (Albeno.Pos.Logger.Log.IsErrorEnabled)
                {
                    Albeno.Pos.Logger.Log.ErrorFormat("IDraftReceiptModifierApiRequestExecutor (type={0}). ExecuteRequest returned error={1}", backsStartLifeRequest.GetType(), exErr.ExecuteRequestError.Message);
                }
                err = new Errors(exErr.ExecuteRequestError.Message);
                err.Ptr = -36;
                return err;
            }
            err = backsStartLifeRequest.LogResults(command);
            // Errors from LogResults are only logged; the slip is still added and the method
            // returns null.
            if ((err != null) && Albeno.Pos.Logger.Log.IsErrorEnabled)
            {
                Albeno.Pos.Logger.Log.ErrorFormat("backsStartLifeRequest.LogResults executed, some errors occured: {0}", err.Message);
            }
            backsOnInsertApi.Add(BacksOnInsertApiType.StartLifeSlip, new BacksOnInsertApiItem(BacksOnInsertApiType.StartLifeSlip, backsStartLifeRequest.PrintNonFiscalReceipt()));
            return null;
        }

    }
}
