using System;
using System.Linq;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Albeno.Tests.PosData;
using Albeno.Tests.Support;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>
    /// SuperCard at the bill's close of a SuperCard sector, on the SuperCard stand-in and a logged-on till
    /// (<see cref="Till"/>), with the SuperCard validator and its redeem offer made as the main window makes them at
    /// log-on (LoyaltyCardValidatorFactory, LoyaltyRedeemOfferFactory): an on-line coupon (the stand-in's discount 6 is a
    /// coupon bill discount with on-line authorisation) taken by the coupon form (BarcodeCoupons), redeemed in
    /// Master.RedeemOfferCheck's steps (the receipt modifiers' on-line coupons) and, once the bill is closed without a
    /// loyalty customer, confirmed as Master.OnSetTransaction does; and a card holder's money paid at the close through
    /// the receipt modifiers (SuperCardRedemptionReceiptModifier, SuperCardPaymentFactory's dialog), given back when the
    /// bill is dropped.
    /// </summary>
    [Collection("PosData")]
    public class SuperCardOfferTests
    {
        public SuperCardOfferTests(PosDatabase database)
        {
        }

        /// <summary>A coupon of discount 000006: serial, not unique, 10 %, valid today, no minimal amount.</summary>
        private static string Coupon(string serial) => "9" + serial + "0" + "10" + "000006" + DateTime.Today.ToString("ddMMyy") + "0000" + "7";

        /// <summary>A till of a SuperCard sector whose service is on this port.</summary>
        internal static Till SuperCardTill(int port) => new Till(host =>
        {
            host.User.Point.Sector.LoyaltyCard = LoyaltyCardType.SuperCard;
            Till.Set(host, StaticItemType.LoyaltyServicePath, StaticItemDataType.String, "http://127.0.0.1:" + port + "/");
            Till.Set(host, StaticItemType.LoyaltyCardWebTimeout, StaticItemDataType.Integer, "5");
            // The SuperCard numbers the card dialog takes (the log-on's REGEX_LOYALTY_PROMPT).
            host.User.Point.RegexLoyaltyRegisterPrompt = new System.Collections.Generic.List<string> { "^9[0-9]{6}$" };
        });

        /// <summary>The SuperCard validator as the main window makes it at log-on. The sector's SuperCard credentials are
        /// kept encrypted with the key the tree leaves as a placeholder: they are set here as they decrypt.</summary>
        internal static ILoyaltyCardValidator Validator(Till till, Master owner = null)
        {
            var validator = (LoyaltySuperCardValidator)new LoyaltyCardValidatorFactory(owner, till.Host, till.Configuration.Printer, false, new Shortcuts()).Create(till.Host.User.Point.Sector.LoyaltyCard);
            validator.Configuration.ApiUser = "pos";
            validator.Configuration.ApiPassword = "secret";
            return validator;
        }

        /// <summary>Master.RedeemOfferCheck's first pass: the receipt modifiers' on-line coupons on the receipt, redeemed at the service.</summary>
        private static void RedeemOfferCheck(Till till, ILoyaltyCardValidator validator, ILoyaltySuperCardRedeemOffer offer)
        {
            Host host = till.Host;
            var onLine = till.Modifiers.BarCodesDiscountOnLine(till.Receipts.Receipt.BarcodeCoupons);
            string transaction = WebLoyaltySuperCardConfiguratorHelper.GetTransactionCodeSuperCard(validator, host.User.Point.Sector.Id, host.PosNumber, host.User.Point.Receipt, till.Receipts.Receipt.Items[0].Date);
            offer.OnLoyaltyCardRedeemOfferResponse(onLine, validator, transaction);
        }

        [Fact]
        public void OnLineCouponIsRedeemedAtTheBillsCloseAndConfirmedAfterIt()
        {
            string coupon = Coupon("0000001");
            int port = Ports.Free();
            // The coupon is one of no card (a paper coupon), the customer shows no SuperCard.
            using (var service = new StandIns.Services.SuperCard(port, "pos", "secret", ":" + coupon))
            using (var cashier = new Cashier())
            using (var owner = new Form())
            {
                var till = SuperCardTill(port);
                Host host = till.Host;
                ILoyaltyCardValidator validator = Validator(till);
                ILoyaltySuperCardRedeemOffer offer = LoyaltyRedeemOfferFactory.Create(host.User.Point.Sector.LoyaltyCard, owner, host, validator);

                till.Add(1002, 2);
                var coupons = new BarcodeCoupons(till.Modifiers, till.Receipts.Receipt.BarcodeCoupons, host.User.Point.BarcodeBillFixedPart, new LogOnPosNone(), till.Receipts);
                Assert.Equal(string.Empty, coupons.OnEnterSCO(coupon));

                // The bill's close: the on-line coupons redeemed (reserved) at the service, then the discounts.
                RedeemOfferCheck(till, validator, offer);
                Assert.True(offer.LoyaltyCardRedeemOfferResponse.IsOK && offer.LoyaltyCardRedeemOfferResponse.AllClear);
                Assert.Equal(RedeemOfferStatusIdType.OK, offer.GetBarCodeStatus(coupon).RedeemOfferStatusIdType);
                Assert.Equal("reserved", service.CodeState("", coupon));
                Assert.Equal(251.98m, till.Close().Items.Total);

                // The bill is closed: the redemption is confirmed, the coupon used.
                Assert.True(offer.OnConfirmRedeemOffer(offer.LoyaltyCardRedeemOfferResponse, null));
                offer.Deactivate(false);
                Assert.Equal("used", service.CodeState("", coupon));
                Assert.True(cashier.Unexpected.Count == 0, string.Join("\n", cashier.Unexpected));
            }
        }

        [Fact]
        public void CouponTheServiceRefusesIsTakenOffTheBill()
        {
            int port = Ports.Free();
            // The service knows no such coupon.
            using (var service = new StandIns.Services.SuperCard(port, "pos", "secret", ":" + Coupon("0000002")))
            using (var cashier = new Cashier())
            using (var owner = new Form())
            {
                var till = SuperCardTill(port);
                ILoyaltyCardValidator validator = Validator(till);
                ILoyaltySuperCardRedeemOffer offer = LoyaltyRedeemOfferFactory.Create(till.Host.User.Point.Sector.LoyaltyCard, owner, till.Host, validator);
                string coupon = Coupon("0000003");
                till.Add(1002, 2);
                var coupons = new BarcodeCoupons(till.Modifiers, till.Receipts.Receipt.BarcodeCoupons, till.Host.User.Point.BarcodeBillFixedPart, new LogOnPosNone(), till.Receipts);
                Assert.Equal(string.Empty, coupons.OnEnterSCO(coupon));

                // The cashier is told, the refused coupon's slip printed, the coupon taken off (Master.RedeemOfferCheck).
                string told = null;
                cashier.Answer("MessageAlert", form => { told = Cashier.Texts(form); form.Close(); });
                RedeemOfferCheck(till, validator, offer);
                Assert.True(cashier.Unexpected.Count == 0, string.Join("\n", cashier.Unexpected));
                Assert.Contains("KUPON: " + coupon, told);
                Assert.False(offer.LoyaltyCardRedeemOfferResponse.AllClear);
                Assert.Equal(RedeemOfferStatusIdType.Error, offer.GetBarCodeStatus(coupon).RedeemOfferStatusIdType);
                offer.PrintUnusedBarCodes(till.Host, till.Fiscal);
                Assert.Equal(new[] { coupon }, offer.DeactivateOnLineBarCodes(till.Modifiers, till.Receipts.Receipt.BarcodeCoupons));
                Assert.Empty(till.Receipts.Receipt.BarcodeCoupons);
                Assert.Equal(279.98m, till.Close().Items.Total);
            }
        }

        [Fact]
        public void PartOfABillIsPaidFromTheCardAtTheBillsCloseAndGivenBackWhenTheBillIsDropped()
        {
            int port = Ports.Free();
            using (var service = new StandIns.Services.SuperCard(port, "pos", "secret", "9000004"))
            using (var cashier = new Cashier())
            {
                service.Balances["9000004"] = 120m;
                var till = SuperCardTill(port);
                using (var window = new Master(till.Configuration))
                {
                    // The customer's SuperCard, typed in the card dialog, activates the receipt modifiers (Master.ActivateLoyalty).
                    ILoyaltyCardValidator validator = Validator(till, window);
                    cashier.Answer("CardDialog", form => { Cashier.Type(form, "9000004"); Cashier.Press(form, "OnEnter"); });
                    Assert.True(validator.Identify(), validator.MessageGUI);
                    till.Modifiers.Activate(validator.CardNumber, validator);
                    till.Modifiers.RegisterLoyaltySuperCardValidator(validator, window);

                    till.Add(1001, 1);
                    till.Add(1002, 1);
                    // At the bill's close the SuperCard redemption offers the card's money; the cashier pays 50.00 with it.
                    cashier.Answer("SuperCardPayment", form => { Cashier.Type(form, "50"); Cashier.Press(form, "OnEnter"); });
                    Draft draft = till.Close();
                    Assert.True(cashier.Unexpected.Count == 0, string.Join("\n", cashier.Unexpected));
                    Assert.Equal(50m, draft.DraftLoyaltyPayment.AmountPaymentRedeemed);
                    Assert.Equal(154.99m, draft.Items.Total);
                    Assert.Equal(70m, service.Balances["9000004"]);

                    // The bill is dropped (RevertPaidsAndReceipt: the modifiers reversed): the payment is cancelled.
                    till.Modifiers.ReverseReceipt(till.Receipts.Receipt);
                    Assert.Null(till.Modifiers.ErrorOccurred);
                    Assert.Equal(120m, service.Balances["9000004"]);
                }
            }
        }
    }
}
