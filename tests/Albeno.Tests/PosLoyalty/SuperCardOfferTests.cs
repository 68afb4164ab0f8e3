using System;
using System.Linq;
using Albeno.Pos;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Forms;
using Albeno.Tests.PosTill;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>
    /// SuperCard at the bill's close in the till's main window (<see cref="TillFixture"/>) of a SuperCard sector, on the SuperCard
    /// stand-in, with the validator and the redeem offer Master's log-on makes: an on-line coupon (the stand-in's discount 6 is a
    /// coupon bill discount with on-line authorisation) taken by the coupon form (BarcodeCoupons, as Master makes it), redeemed
    /// by Master.RedeemOfferCheck and, once the bill is closed without a loyalty customer, confirmed by Master.OnSetTransaction;
    /// and a card holder's money paid at the close through the receipt modifiers (SuperCardRedemptionReceiptModifier,
    /// SuperCardPaymentFactory's dialog), given back when the bill is dropped. From the window itself: a card signed in
    /// through the Loyalty button and the card dialog, its coupon redeemed and part of the bill paid from it at Cash.
    /// </summary>
    [Collection("PosTill")]
    public class SuperCardOfferTests
    {
        readonly TillFixture fixture;

        public SuperCardOfferTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>The steps on the shipped SuperCard till (setup variant SuperCard: till 2, KoristimTipLoyaltyWeb 1; in touch mode when
        /// asked) whose service is on the port they get (static item 6150 is global and the internal card service's too, so the
        /// test points it there; and these other settings); the seed gives it the credentials (static items 5407/5408, encrypted,
        /// for the user till and the password secret) and the card numbers the card dialog takes (the log-on's REGEX_LOYALTY_PROMPT).</summary>
        internal static object SuperCardTill(TillFixture fixture, Func<Window, int, object> steps, bool touch = false, params (StaticItemType, StaticItemDataType, string)[] settings) =>
            fixture.Run(steps, touch, "SuperCard", new[] { (StaticItemType.LoyaltyServicePath, StaticItemDataType.String, "http://127.0.0.1:{port}/"), (StaticItemType.LoyaltyCardWebTimeout, StaticItemDataType.Integer, "5") }.Concat(settings).ToArray());

        /// <summary>The SuperCard validator Master's log-on made.</summary>
        internal static ILoyaltyCardValidator Validator(Window till) => till.Get<LoyaltySuperCardValidator>("loyaltyCardValidator");

        /// <summary>A coupon of discount 000006: serial, not unique, 10 %, valid today, no minimal amount.</summary>
        static string Coupon(string serial) => "9" + serial + "0" + "10" + "000006" + DateTime.Today.ToString("ddMMyy") + "0000" + "7";

        /// <summary>Two bottles of milk and this coupon on the receipt, by the coupon form as Master makes it.</summary>
        static void SaleWithCoupon(Window till, string coupon)
        {
            till.Type("2*1002\n");
            var coupons = new BarcodeCoupons(till.Modifiers, till.Receipts.Receipt.BarcodeCoupons, till.Host.User.Point.BarcodeBillFixedPart, new LogOnPosNone(), till.Receipts);
            Assert.Equal(string.Empty, coupons.OnEnterSCO(coupon));
        }

        /// <summary>The cashier of a SuperCard till in touch mode signs the customer's card in with the Loyalty button; at Cash the
        /// card's coupon is redeemed and part of the bill paid from the card.</summary>
        [Fact]
        public void ACardSignedInOnTheReceiptHasItsCouponRedeemedAndPaysPartOfTheBill()
        {
            SuperCardTill(fixture, (till, port) =>
            {
                string coupon = Coupon("0000005");
                // The card holds a coupon of discount 000006 and 120.00 on its balance.
                using (var service = new StandIns.Services.SuperCard(port, "till", "secret", "9000005=120:" + coupon))
                {
                    // Loyalty, its first choice (VELSAREN), the card typed in the card dialog: signed in on the receipt.
                    Assert.Equal("True", till.Read("buttonLoyalty.Visible"));
                    till.Type("2*1002\n");
                    till.Answer("LoyaltyButtonChoice", "OnEnter");
                    till.Answer("CardDialog", "=9000005", "OnEnter");
                    till.Press("buttonLoyalty_Clicked");
                    Assert.Equal("9000005", till.Read("receiptsMaster.LoyaltyCustomerIdentifier"));

                    // Cash: the card's coupon is put on the bill and redeemed (10 % of 279.98), the cashier is told, 50.00 is
                    // paid from the card and the rest in cash; before it, the payment dialog's box of regular points shows the
                    // card's money and its date (what its painter draws there).
                    PaymentAccountSuperCard regular = null;
                    till.Answer("MessageAlert", "Close");
                    till.Answer("SuperCardPayment", form =>
                    {
                        var manager = (IPaymentAccountCardInfoManager)Window.Member(Window.Member(form, "painter"), "manager");
                        regular = manager.GetBalanceByDate(new PaymentAccountCardInfoConditionMulty(PaymentAccountConditionParameter.RegularAccount)).Right;
                        Window.Steps(form, "=50", "OnEnter");
                    });
                    till.Press("buttonCash_Clicked");
                    Assert.Equal(Tuple.Create<decimal?, DateTime?>(120m, DateTime.Today.AddYears(1)), Tuple.Create(regular?.Amount, regular?.ValidTo));
                    Assert.Equal("reserved", service.CodeState("9000005", coupon));
                    Assert.Equal(70m, service.Balances["9000005"]);
                    till.Type("300\n\n");
                    Assert.Contains(till.Seen(), s => s.StartsWith("MessageAlert: SuperCard kupon 10%"));
                    TillFixture.Quiet(till.Unexpected());
                    TillFixture.Quiet(till.Thrown());
                    Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
                    // The sale sent for the card uses the coupon.
                    Assert.Equal("used", service.CodeState("9000005", coupon));
                    return null;
                }
            }, touch: true);
            // The bill: 279.98 less the coupon's 28.00 and the card's 50.00, paid 300.00 in cash; the coupon and the card's
            // payment kept with it.
            var header = fixture.Rows("pos_DnevniRacunZaglavlje").Last();
            Assert.Equal(201.98m, (decimal)header[7]);
            Assert.Contains(fixture.Rows("pos_RacunBarkodPopustIskoriscen"), r => (long)r[0] == (long)header[0] && ((string)r[1]).StartsWith("90000005"));
            Assert.Contains(fixture.Rows("pos_RacunPlacanjeBodovima"), r => (long)r[0] == (long)header[0] && (string)r[1] == "9000005" && (decimal)r[2] == 50m);
        }

        /// <summary>A number the till's card pattern does not take is refused in the card dialog, though the service knows it.</summary>
        [Fact]
        public void ANumberNotOfTheCardPatternIsNotSignedIn()
        {
            SuperCardTill(fixture, (till, port) =>
            {
                using (new StandIns.Services.SuperCard(port, "till", "secret", "8000005"))
                {
                    till.Type("1002\n");
                    till.Answer("LoyaltyButtonChoice", "OnEnter");
                    till.Answer("CardDialog", "=8000005", "OnEnter");
                    till.Answer("MessageAlert", "Close");
                    till.Press("buttonLoyalty_Clicked");
                    Assert.Contains(till.Seen(), s => s.StartsWith("MessageAlert:") && s.ToUpper().Contains("SUPER KARTICE"));
                    TillFixture.Quiet(till.Unexpected());
                    Assert.Equal("", till.Read("receiptsMaster.LoyaltyCustomerIdentifier"));
                    return null;
                }
            }, touch: true);
        }

        [Fact]
        public void OnLineCouponIsRedeemedAtTheBillsCloseAndConfirmedAfterIt()
        {
            SuperCardTill(fixture, (till, port) =>
            {
                string coupon = Coupon("0000001");
                // The coupon is one of no card (a paper coupon), the customer shows no SuperCard.
                using (var service = new StandIns.Services.SuperCard(port, "till", "secret", ":" + coupon))
                {
                    SaleWithCoupon(till, coupon);

                    // The bill's close: the on-line coupons redeemed (reserved) at the service, then the discounts.
                    till.Press("RedeemOfferCheck");
                    var offer = till.Get<ILoyaltySuperCardRedeemOffer>("ILoyaltySuperCardRedeemOffer");
                    Assert.True(offer.LoyaltyCardRedeemOfferResponse.IsOK && offer.LoyaltyCardRedeemOfferResponse.AllClear);
                    Assert.Equal(RedeemOfferStatusIdType.OK, offer.GetBarCodeStatus(coupon).RedeemOfferStatusIdType);
                    Assert.Equal("reserved", service.CodeState("", coupon));
                    // Master tells the cashier of the discount.
                    till.Answer("MessageAlert", "Close");
                    Draft draft = till.CloseBill();
                    Assert.Contains(till.Seen(), s => s.StartsWith("MessageAlert: SuperCard kupon 10%"));
                    Assert.Equal(251.98m, draft.Items.Total);

                    // The bill is closed: the redemption is confirmed, the coupon used.
                    till.Do("OnSetTransaction", draft);
                    Assert.Equal("used", service.CodeState("", coupon));
                    TillFixture.Quiet(till.Unexpected());
                    return null;
                }
            });
        }

        [Fact]
        public void CouponTheServiceRefusesIsTakenOffTheBill()
        {
            SuperCardTill(fixture, (till, port) =>
            {
                // The service knows no such coupon.
                using (var service = new StandIns.Services.SuperCard(port, "till", "secret", ":" + Coupon("0000002")))
                {
                    string coupon = Coupon("0000003");
                    SaleWithCoupon(till, coupon);

                    // The cashier is told, the refused coupon's slip printed, the coupon taken off (Master.RedeemOfferCheck).
                    till.Answer("MessageAlert", "Close");
                    till.Press("RedeemOfferCheck");
                    TillFixture.Quiet(till.Unexpected());
                    Assert.Contains(till.Seen(), s => s.StartsWith("MessageAlert:") && s.Contains("KUPON: " + coupon));
                    Assert.Empty(till.Receipts.Receipt.BarcodeCoupons);
                    Assert.Equal(279.98m, till.CloseBill().Items.Total);
                    return null;
                }
            });
        }

        [Fact]
        public void PartOfABillIsPaidFromTheCardAtTheBillsCloseAndGivenBackWhenTheBillIsDropped()
        {
            SuperCardTill(fixture, (till, port) =>
            {
                using (var service = new StandIns.Services.SuperCard(port, "till", "secret", "9000004"))
                {
                    service.Balances["9000004"] = 120m;
                    // The customer's SuperCard, typed in the card dialog, activates the receipt modifiers (Master.ActivateLoyalty)
                    // of the sale.
                    ILoyaltyCardValidator validator = Validator(till);
                    till.Answer("CardDialog", "=9000004", "OnEnter");
                    Assert.True(validator.Identify(), validator.MessageGUI);
                    till.Type("1001\n1002\n");
                    till.Do("ActivateLoyalty", validator.CardNumber);
                    // At the bill's close the SuperCard redemption offers the card's money; the cashier pays 50.00 with it.
                    till.Answer("SuperCardPayment", "=50", "OnEnter");
                    Draft draft = till.CloseBill();
                    TillFixture.Quiet(till.Unexpected());
                    Assert.Equal(50m, draft.DraftLoyaltyPayment.AmountPaymentRedeemed);
                    Assert.Equal(154.99m, draft.Items.Total);
                    Assert.Equal(70m, service.Balances["9000004"]);

                    // The bill is dropped (RevertPaidsAndReceipt: the modifiers reversed): the payment is cancelled.
                    till.Modifiers.ReverseReceipt(till.Receipts.Receipt);
                    Assert.Null(till.Modifiers.ErrorOccurred);
                    Assert.Equal(120m, service.Balances["9000004"]);
                    return null;
                }
            });
        }
    }
}
