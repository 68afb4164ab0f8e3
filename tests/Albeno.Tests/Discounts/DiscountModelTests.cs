using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Albeno.Tests.PosData;
using Xunit;

namespace Albeno.Tests.Discounts
{
    /// <summary>
    /// The discounts of the SQL stand-in's seed (027 group: 1 mix-and-match, 2 bill discount, 3 coupon bar code,
    /// 4 conditioned by groups, 5 loyalty bill discount) read by Host's loaders through ReceiptModifiersManager, made
    /// and refreshed as the main window does it at log-on (RefreshGlobal, RefreshModifiers), on the receipt control
    /// (Receipts) the items are added to; at payment the main window makes the draft from the receipt and hands it
    /// to ModifyDraft; a hold (Receipts.Hold, then Deactivate when no loyalty customer is left) parks the receipt and
    /// the recall reads the discounts again.
    /// </summary>
    [Collection("PosData")]
    public class DiscountModelTests
    {
        private readonly Host host;
        private readonly Receipts receipts;
        private readonly ReceiptModifiersManager manager;
        private readonly Reports reports = new Reports();

        /// <summary>The messages a discount shows the cashier (Master.Report), by discount; no StartLife card on the bill
        /// (Master.AskForBuffer with no card given).</summary>
        private sealed class Reports : IDiscountReporter, IGetBufferDiscountPerformer
        {
            public readonly System.Collections.Generic.Dictionary<int, string> Shown = new System.Collections.Generic.Dictionary<int, string>();
            public void Report(int ptr, string message) { Shown[ptr] = message; }
            public IGetBufferDiscountPerformerParameter AskForBuffer() => StringBufferParametersConverter.Convert(null);
        }

        public DiscountModelTests(PosDatabase database)
        {
            // Host for till 1 as PosDatabase.NewHost makes it, with the main window's discount messages (IDiscountReporter).
            IPosConfiguration configuration = new PosConfigurationManagerFactory().Create().Create();
            configuration.PosNumber = 1;
            host = new Host(configuration, null, reports, null, null, reports);
            Assert.Null(host.GetStaticItems());
            Setup.Initialize(host.ConnectionString);
            Assert.Null(host.Logon("1111", 0));
            // The test fiscal printer ("fp000"), as Master initializes the factory with its printer.
            ReceiptObjectsFactory.Initialize(Fiscals.Get("fp000", null, null, null), null);
            receipts = new Receipts();
            receipts.PassConnectionString(host.ConnectionString);
            receipts.User = host.User;
            manager = new ReceiptModifiersManager(host);
            receipts.AcceptorsManager = manager;
            manager.RefreshGlobal(receipts, new DiscountForcedConfigurationCollection());
            manager.RefreshModifiers(receipts);
        }

        /// <summary>An item of the stand-in's catalog on the receipt, as the main window records a shortcut (Master.Record:
        /// Host.Record with type 1, then OnRecord's Add, or AddAccumulated where the till adds up its items).</summary>
        private void Add(int ptr, decimal count)
        {
            var record = ReceiptObjectsFactory.Instance.CreateRecord();
            var item = ReceiptObjectsFactory.Instance.CreateItem();
            Assert.Null(host.Record(record, item, 1, ptr, null, 0));
            item.Count = count;
            int types = host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt);
            Assert.Null(host.User.Point.Sector.AccumulateItems ? receipts.AddAccumulated(record, item, types, null) : receipts.Add(record, item, types, null));
        }

        /// <summary>The payment's draft: ModifyReceipt on the receipt, its draft, ModifyDraft (BillClosingType.Normal).</summary>
        private decimal Pay()
        {
            manager.ModifyReceipt(BillClosingType.Normal, receipts.Receipt);
            Draft draft = receipts.Draft();
            manager.ModifyDraft(BillClosingType.Normal, draft);
            // The payment is given up (cashMaster_EditsReset): what ModifyReceipt did is reversed.
            manager.ReverseReceipt(receipts.Receipt);
            return draft.Items.Total;
        }

        /// <summary>The Hold button (Master.buttonHold_Clicked): the receipt parked (the cashier confirms the
        /// dropping of its coupons or card), the next one empty; the Hold button again recalls it.</summary>
        private void HoldAndRecall()
        {
            Application.Idle += Confirm;
            try
            {
                receipts.Hold(host.User.Point.StaticItems.GetInteger(StaticItemType.NumberOfHoldReceiptsAllowed));
            }
            finally
            {
                Application.Idle -= Confirm;
            }
            if (receipts.LoyaltyCustomerIdentifier == null)
            {
                manager.Deactivate();
            }
            Assert.Empty(receipts.Receipt.Items);
            Assert.Equal(0m, Pay());
            receipts.Hold(host.User.Point.StaticItems.GetInteger(StaticItemType.NumberOfHoldReceiptsAllowed));
        }

        private static void Confirm(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.OfType<Permit>().ToList())
            {
                typeof(Permit).GetMethod("buttonOk_Clicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, null });
            }
        }

        [Fact]
        public void MixMatchTakesItsPercentOffFromTheMinimalQuantityOn()
        {
            Add(1001, 2);
            Add(1002, 1);
            Assert.Equal(269.99m, Pay());

            Add(1001, 1);
            Assert.Equal(334.99m - 39m, Pay());

            HoldAndRecall();
            Assert.Equal(334.99m, receipts.Receipt.Total);
            Assert.Equal(334.99m - 39m, Pay());
        }

        [Fact]
        public void BillDiscountKeepsToItsAmountRange()
        {
            Add(1002, 7);
            Assert.Equal(979.93m, Pay());

            Add(1002, 3);
            Assert.Equal(1259.90m, Pay());

            HoldAndRecall();
            Assert.Equal(1399.90m, receipts.Receipt.Total);
            Assert.Equal(1259.90m, Pay());
        }

        [Fact]
        public void ConditionedGroupDiscountGoesToTheRewardOnceTheConditionGroupIsFull()
        {
            // Two of item 1002 (condition group) give half off one of item 1001 (reward group). Group discounts need a
            // till that adds up its items (SabiranjeStavki; the seed's till 1 does not): the modifiers read again, as at a new bill.
            host.User.Point.Sector.AccumulateItems = true;
            manager.RefreshModifiers(receipts);
            Add(1002, 1);
            Add(1001, 1);
            Assert.Equal(204.99m, Pay());

            Add(1002, 1);
            Assert.Equal(344.98m - 32.5m, Pay());

            HoldAndRecall();
            Assert.Equal(344.98m - 32.5m, Pay());
        }

        [Fact]
        public void ConditionedDiscountGoesToAsManyPairsAsItsConditionAllowsOverSeveralLines()
        {
            // Each 1002 lets one pair of 1001 go at half price (ConditionedDiscountReceiptModifier as Host makes it for a
            // conditioned sale); the seed's till 1 keeps each recorded 1001 on its own line.
            var discount = new ConditionedDiscount(6, 1001, 2m, ConditionedDiscountApplicationType.Percent, 50m, false);
            discount.ConditionalTradeItems.Add(new ConditionedDiscountCondition(1002, 1m));
            Add(1002, 2);
            Add(1001, 3);
            Add(1001, 3);
            Add(1001, 3);
            Draft draft = receipts.Draft();
            new ConditionedDiscountReceiptModifier(discount, host).ModifyDraft(BillClosingType.Normal, draft);

            Assert.Equal(9m, draft.Items.Cast<DraftItem>().Where(item => item.Ptr == 1001).Sum(item => item.Count));
            Assert.Equal(279.98m + 5 * 65m + 2 * 2 * 32.5m, draft.Items.Total);
        }

        [Fact]
        public void LoyaltyBillDiscountAppliesOnlyWhileACardOfItsSeriesIsActive()
        {
            Add(1002, 2);
            Assert.Equal(279.98m, Pay());

            // A card is registered (Master.RegisterLoyaltyCardId): the receipt's customer, then Activate with the
            // main window's card validator. A card of another series leaves the bill alone.
            var validator = new LoyaltyLoyaltyCardValidator(null, host, new LoyaltyCardConfigurator());
            receipts.LoyaltyCustomerIdentifier = "1234567";
            manager.Activate(receipts.LoyaltyCustomerIdentifier, validator);
            Assert.Equal(279.98m, Pay());

            receipts.LoyaltyCustomerIdentifier = "79927398713";
            manager.Activate(receipts.LoyaltyCustomerIdentifier, validator);
            Assert.Equal(237.98m, Pay());

            // The card goes with the held receipt (Deactivate).
            HoldAndRecall();
            Assert.False(manager.IsActive);
            Assert.Equal(279.98m, Pay());
        }

        [Fact]
        public void CouponBarcodeIsTakenOnceABillAndDroppedOnHold()
        {
            // 9, serial, not unique, 5 %, discount 000003, valid today, no minimal amount, control digit.
            string coupon = "9" + "0000001" + "0" + "05" + "000003" + DateTime.Today.ToString("ddMMyy") + "0000" + "7";
            Add(1002, 2);
            var coupons = new BarcodeCoupons(manager, receipts.Receipt.BarcodeCoupons, host.User.Point.BarcodeBillFixedPart, new LogOnPosNone(), receipts);

            // Offered as the coupon form offers a code (BarcodeCoupons.Accept; the answer is the refusal's text): another
            // discount's code, then the coupon, then the coupon a second time.
            Assert.Equal(new Errors(434).Message, coupons.OnEnterSCO("9" + coupon.Substring(1, 10) + "000009" + coupon.Substring(17)));
            Assert.Equal(string.Empty, coupons.OnEnterSCO(coupon));
            Assert.Equal(new Errors(438).Message, coupons.OnEnterSCO(coupon));
            Assert.Equal(new[] { coupon }, receipts.Receipt.BarcodeCoupons);
            Assert.Equal(265.98m, Pay());
            Assert.Contains("Kupon 5%", reports.Shown[3]);

            HoldAndRecall();
            Assert.Empty(receipts.Receipt.BarcodeCoupons);
            Assert.Equal(279.98m, Pay());
            Assert.Equal(string.Empty, coupons.OnEnterSCO(coupon));
        }

        [Fact]
        public void CouponsAreDisabledForOneCallOnAClosingThatTheConfigurationLetsTakeEveryDiscount()
        {
            // As the administrative ban disables coupons around its ModifyDraft; Invoice is marked Null (every discount).
            var map = new BillClosingMap(new[] { new BillClosingMapper("Invoice", "") });
            map.EnableDisabled(BillClosingType.Invoice, DiscountType.Coupon, false);
            Assert.False(map.IsEnabled(BillClosingType.Invoice, DiscountType.Coupon));
            map.EnableDisabled(BillClosingType.Invoice, DiscountType.Coupon, true);
            Assert.True(map.IsEnabled(BillClosingType.Invoice, DiscountType.Coupon));
        }

        [Fact]
        public void GratisNoticeTellsTheListenerTheTillNumber()
        {
            host.User.Point.Sector.GratisHost = "127.0.0.1";
            // Nobody listens yet: the failure message.
            Assert.Equal(210, new GratisService(host, true).GratisShow());
            using (var listener = new StandIns.Services.GratisNotice(5156))
            {
                Assert.Equal(209, new GratisService(host, true).GratisShow());
                Assert.True(listener.Frames.TryTake(out byte[] frame, 5000));
                Assert.Equal(new byte[] { 3, 1, 0, 0, 0, 1 }, frame.Take(6));
                Assert.Equal(5, frame[15]);
            }
        }
    }
}
