using System;
using System.Linq;
using Albeno.Pos;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Tests.PosData;
using Xunit;
using FiscalItem = Albeno.Pos.Devices.TradeItem;

namespace Albeno.Tests.Discounts
{
    /// <summary>
    /// The discount models on a draft as the till builds it at payment (ModifyDraft, BillClosingType.Normal), with the
    /// host of till 1 logged on at the SQL stand-in. ReceiptModifiersManager and Host's discount loaders are not in
    /// the build yet (they take the receipt control Receipts), so each modifier is made here from its discount.
    /// </summary>
    [Collection("PosData")]
    public class DiscountModelTests
    {
        private readonly Host host;
        private readonly NonFiscalReceiptConfiguration configuration;

        public DiscountModelTests(PosDatabase database)
        {
            host = database.NewHost();
            Assert.Null(host.Logon("1111", 0));
            configuration = NonFiscalReceiptConfiguration.FromStaticItems(host.User.Point.StaticItems);
        }

        private static Draft NewDraft(params (int ptr, decimal count, decimal price)[] lines)
        {
            var draft = new Draft();
            foreach (var line in lines)
            {
                var fiscal = new FiscalItem(line.ptr, "A" + line.ptr, line.price, line.price, 1, "A" + line.ptr, 0, string.Empty, line.ptr.ToString(), "kom", string.Empty);
                draft.Items.Add(new DraftItem(line.ptr, fiscal, line.count, line.price, 0, line.ptr, 1, 0, DateTime.Now, 0, DateTime.MinValue));
                draft.Items.Total += line.count * line.price;
            }
            return draft;
        }

        [Fact]
        public void MixMatchTakesItsPercentOffOnlyFromTheMinimalQuantityOn()
        {
            var discount = new MixMatchDiscount(1, DateTime.Today, DateTime.Today.AddDays(1), 3, 20m, false, "RSD");
            discount.TradeItems.Add(new TradeItem(1001));
            var modifier = new MixMatchReceiptModifier(discount, configuration, host);

            var two = NewDraft((1001, 2, 65m), (1002, 1, 139.99m));
            modifier.ModifyDraft(BillClosingType.Normal, two);
            Assert.Equal(269.99m, two.Items.Total);

            var three = NewDraft((1001, 3, 65m), (1002, 1, 139.99m));
            modifier.ModifyDraft(BillClosingType.Normal, three);
            Assert.Equal(334.99m - 39m, three.Items.Total);
            Assert.Equal(52m, three.Items[0].Fiscal.Price);
            Assert.Equal(139.99m, three.Items[1].Fiscal.Price);
        }

        [Fact]
        public void LoyaltyBillDiscountAppliesOnlyWhileACardOfItsSeriesIsActive()
        {
            var discount = new BillDiscountDiscount(5, 100m, 1000000m, 15m, false, "RSD", false, new BillDiscountAdditionalSlip(false, 0m, string.Empty, false))
            {
                ApplyTo = DiscountApplicationType.Item,
                LoyaltyConditioned = true
            };
            discount.LoyaltySeries.Add("7992");
            var modifier = new BillDiscountReceiptModifier(discount, new LoyaltySeriesComparatorFactory().Create(host.User.Point.Sector.LoyaltyCard), null, configuration, host);

            var draft = NewDraft((1001, 2, 65m), (1002, 1, 70m));
            modifier.ModifyDraft(BillClosingType.Normal, draft);
            Assert.Equal(200m, draft.Items.Total);

            modifier.Activate("1234567", null);
            modifier.ModifyDraft(BillClosingType.Normal, draft);
            Assert.Equal(200m, draft.Items.Total);

            modifier.Activate("79927398713", null);
            modifier.ModifyDraft(BillClosingType.Normal, draft);
            Assert.Equal(170m, draft.Items.Total);
            Assert.Equal(55.25m, draft.Items[0].Fiscal.Price);

            modifier.Deactivate();
            var next = NewDraft((1001, 2, 65m), (1002, 1, 70m));
            modifier.ModifyDraft(BillClosingType.Normal, next);
            Assert.Equal(200m, next.Items.Total);
        }

        [Fact]
        public void BillDiscountKeepsToItsAmountRange()
        {
            var discount = new BillDiscountDiscount(2, 1000m, 1000000m, 10m, false, "RSD", false, new BillDiscountAdditionalSlip(false, 0m, string.Empty, false))
            {
                ApplyTo = DiscountApplicationType.Item
            };
            var modifier = new BillDiscountReceiptModifier(discount, new LoyaltySeriesComparatorFactory().Create(host.User.Point.Sector.LoyaltyCard), null, configuration, host);

            var small = NewDraft((1002, 7, 139.99m));
            modifier.ModifyDraft(BillClosingType.Normal, small);
            Assert.Equal(979.93m, small.Items.Total);

            var large = NewDraft((1002, 10, 139.99m));
            modifier.ModifyDraft(BillClosingType.Normal, large);
            Assert.Equal(1259.90m, large.Items.Total);
        }
        [Fact]
        public void ConditionedGroupDiscountGoesToTheRewardOnceTheConditionGroupIsFull()
        {
            // Two of item 1002 (condition group 1) give half off one of item 1001 (reward group 1).
            var discount = new ConditionedDiscountByGroups { Id = 4, Application = ConditionedDiscountByGroupsApplicationType.ApplyOnApplication };
            var condition = new ConditionedDiscountGroup { Id = 1, Quantity = 2 };
            condition.TradeItems.Add(new ConditionedDiscountTradeItem { Id = 1002 });
            discount.Conditions.Add(condition);
            var reward = new ConditionedDiscountApplicationGroup { Id = 1, Quantity = 1, ValueApplication = ValueApplicationType.Percent, DiscountValue = 50m };
            reward.TradeItems.Add(new ConditionedDiscountTradeItem { Id = 1001 });
            discount.Applications.Add(reward);
            var modifier = new ConditionedDiscountByGroupsApplyOnApplicationReceiptModifier(discount, new LoyaltySeriesComparatorFactory().Create(host.User.Point.Sector.LoyaltyCard),
                host, false, "RSD", configuration);

            var one = NewDraft((1002, 1, 139.99m), (1001, 1, 65m));
            modifier.ModifyDraft(BillClosingType.Normal, one);
            Assert.Equal(204.99m, one.Items.Total);

            var two = NewDraft((1002, 2, 139.99m), (1001, 1, 65m));
            modifier.ModifyDraft(BillClosingType.Normal, two);
            Assert.Equal(344.98m - 32.5m, two.Items.Total);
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

        private sealed class Reports : IDiscountReporter
        {
            public void Report(int ptr, string message) { }
        }

        [Fact]
        public void CouponBarcodeIsTakenOnceABillAndAgainOnTheNextBill()
        {
            var discount = new BarcodeBillDiscountDiscount(3, "000003", 0m, false, false, "RSD", new BillDiscountAdditionalSlip(false, 0m, string.Empty, false),
                new BarCodeDiscountOnLine(), false, "Kupon 5%", null);
            // The assistant the till makes (one coupon a bill, the stand-in holds no 8887 setting).
            var modifier = new BarcodeBillDiscountReceiptModifier(discount, new LoyaltySeriesComparatorFactory().Create(host.User.Point.Sector.LoyaltyCard), host,
                new BarcodeBillDiscountAcceptorAssistantFactory().Create(host), new Reports(), configuration);
            // 9, serial, not unique, 5 %, discount 000003, valid today, no minimal amount, control digit.
            string coupon = "9" + "0000001" + "0" + "05" + "000003" + DateTime.Today.ToString("ddMMyy") + "0000" + "7";

            Assert.Throws<NotAcceptableException>(() => modifier.Accept("9" + coupon.Substring(1, 10) + "000009" + coupon.Substring(17), null));
            modifier.Accept(coupon, null);
            Assert.Equal(438, Assert.Throws<IdentifierRejectedException>(() => modifier.Accept(coupon, null)).ErrorPtr);

            var draft = NewDraft((1002, 2, 100m));
            modifier.ModifyDraft(BillClosingType.Normal, draft);
            Assert.Equal(190m, draft.Items.Total);

            // The till clears its modifiers when a bill is closed or abandoned (Master.ResetControls).
            modifier.OnReverseClear();
            var next = NewDraft((1002, 2, 100m));
            modifier.ModifyDraft(BillClosingType.Normal, next);
            Assert.Equal(200m, next.Items.Total);
            modifier.Accept(coupon, null);
        }
    }
}
