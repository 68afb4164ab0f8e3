/*
 * Adds a StartLife item to a draft and queues a JSON request that describes it. Only ModifyDraft
 * does work. Modify, Reverse, the receipt methods, Activate and Deactivate are empty, and IsActive
 * always reports true. ModifyDraft asks the buffer performer for a code and threshold, asks the
 * count performer how many units to add, and totals the eligible draft lines. It then adds the
 * constructor's item with that count and hands the totals to SetPointsRequestGenerator, whose JSON
 * is stored on the draft as a StartLife request.
 */
using System;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Hosts;
using Albeno.Pos.StartLife;

namespace Albeno.Pos.Discounts
{
    internal class StartLifeReceiptModifier : IReceiptModifier, IModifierActivator
    {
        private readonly Host host;
        private readonly DraftItem item;
        private readonly IGetCountDiscountPerformer getCountDiscountPerformer;
        private readonly IGetBufferDiscountPerformer getStringPerformer;

        private const int multiply = 1;

        internal StartLifeReceiptModifier(Host host, 
            DraftItem item, 
            IGetCountDiscountPerformer getCountDiscountPerformer, 
            IGetBufferDiscountPerformer getStringPerformer)
        {
            this.host = host;
            this.item = item;
            this.getCountDiscountPerformer = getCountDiscountPerformer;
            this.getStringPerformer = getStringPerformer;
        }

        public DiscountType Discount
        {
            get { return DiscountType.StartLife; }
        }

        public void Modify()
        {

        }

        public void Reverse()
        {
  
        }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
        {

        }

        public void ReverseReceipt(Receipt receipt)
        {

        }

        /// <summary>
        /// Sums the rounded value of every draft line with no DateUser and a zero
        /// NoDiscountBaseFlag, and tags each such line with a StartLifeDiscountItem property. Each
        /// line is rounded before it is added. With NumberOfDecimals at 2, a price of 1.005 times a
        /// count of 3 gives 3.015, which rounds away from zero to 3.02.
        /// </summary>
        private decimal TotalRaspolozivi(Draft draft)
        {
            decimal currentAmount = 0;
            foreach (var d in draft.Items)                
            {
                if (d.DateUser == DateTime.MinValue && d.NoDiscountBaseFlag == 0)
                {
                    currentAmount = currentAmount + decimal.Round((d.Fiscal.Price * d.Count), RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                    d.PropertyItemCollection.Add(DraftPropertyType.StartLifeDiscountItem, new DraftPropertyItem(DraftPropertyType.StartLifeDiscountItem, true));

                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Adding value (TotalRaspolozivi) item {0}, quantity = {1}, price = {2}, currentAmount = {3}", d.Fiscal.Name, d.Count, d.Fiscal.Price, currentAmount);
                    }
                }
            }
            return currentAmount;


        }

        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            // Nothing happens for a draft whose total is zero or negative.
            if (draft.Items.Total > 0)
            {
                IGetBufferDiscountPerformerParameter performer = getStringPerformer.AskForBuffer();
                if (string.IsNullOrEmpty(performer.Buffer))
                {
                    if (Logger.Log.IsWarnEnabled)
                    {
                        Logger.Log.Warn("StartLifeReceiptModifier application type has been declined by user. Code number is empty");
                    }
                    return;                
                }

                // A zero threshold stops here, before any count is asked for or any line is
                // tagged.
                if(performer.Threshold == 0)          
                {
                    if (Logger.Log.IsWarnEnabled)
                    {
                        Logger.Log.Warn("StartLifeReceiptModifier application type has been declined. Threshold is zero (amountmax = 0)");
                    }
                    return;
                }

                decimal resultCount = getCountDiscountPerformer.AskForCount(performer, draft.Items.Total);

                //default values
                var roundamount = 0m;
                var totalmaraspolagenja = 0m;

                // This runs before the StartLife item is added, so that item is not part of the
                // sum. It also tags eligible lines when the returned count is zero.
                totalmaraspolagenja = TotalRaspolozivi(draft);

                if (resultCount > 0)
                {
                    // Example: a price of 2.50 and a count of 3 give a roundamount of 7.50, which
                    // is added to the draft total. The constructor's item instance itself is
                    // added, with its Count overwritten.
                    roundamount = decimal.Round((item.Fiscal.Price*resultCount), RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                    item.Count = resultCount;
                    draft.Items.Add(item);

                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Adding value (StartLifeReceiptModifier) item {0}, quantity = {1}, price = {2}, roundamount = {3}", item.Fiscal.Name, item.Count, item.Fiscal.Price, roundamount);
                    }

                    draft.ApplyPayments = true;
                    draft.Items.Total += roundamount;

                }

                // This is read after the addition above, so it includes roundamount. When no item
                // was added, roundamount stays 0.
                var amountReceipt = draft.Items.Total;

                var generator = new SetPointsRequestGenerator(this.host, multiply, performer, amountReceipt, totalmaraspolagenja, roundamount);
                var jsonBuffer = generator.PrepareRequestSerialize();

                // When the generator yields nothing, no request is queued, but an item added above
                // stays in the draft.
                if (string.IsNullOrEmpty(jsonBuffer))
                {
                    if (Logger.Log.IsErrorEnabled)
                    {
                        Logger.Log.Error("Json request is null or empty. /PrepareREquestSerialize on SetPointsRequestGenerator/");
                    }
                    return;                    
                }

                draft.ApiRequestJsonList.Add(new DraftApiRequest(DraftApiRequestJsonType.StartLife, jsonBuffer));                               
            }
        }

        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {

        }

        public void Deactivate()
        {

        }

        public bool IsActive
        {
            get { return true; }
        }
    }
}
