using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Forms;
using Albeno.Tests.Esir;
using Albeno.Tests.PosData;
using Albeno.Tests.PosLoyalty;
using Xunit;
using static Albeno.Tests.PosScreens.DialogTests;
using Deposit = Albeno.Pos.Devices.Deposit;
using Result = Albeno.Pos.Search.Result;
using ResultCollection = Albeno.Pos.Search.ResultCollection;

namespace Albeno.Tests.PosScreens
{
    /// <summary>
    /// 027's dialogs that take a host, shown (under Xvfb) as the till's jobs open them: a host of till 1 logged on at the
    /// PosData SQL stand-in, the till's test printer (setup name fp000, as Fiscals.Get makes it), a Master as the owner
    /// where the caller passes the main form, and ESIR's server from the Esir fixture where the caller passes serverEsir.
    /// Each dialog is answered with the cashier's keys.
    /// </summary>
    [Collection("PosData")]
    public class TillDialogTests
    {
        private readonly PosDatabase database;
        private readonly EsirFixture esir;

        public TillDialogTests(PosDatabase database, EsirFixture esir)
        {
            this.database = database;
            this.esir = esir;
        }

        private Host Till()
        {
            return ProfitAppTests.Till(database, 0);
        }

        private static IFiscal Printer()
        {
            return Fiscals.Get("fp000", null, null, null);
        }

        [Fact]
        public void PaymentDialogsOpenFromThePaymentForm()
        {
            Host host = Till();
            IFiscal fiscal = Printer();
            var deposit = new Deposit();
            Assert.Null(fiscal.Deposit(deposit, 0));
            // The till's card terminal as DefaultPosTerminalFactory makes it from the setup's eft entry (not connected here).
            IPosTerminal terminal = new DefaultPosTerminalFactory().Create(new PosTerminalConfiguration { Name = "banksoft", Port = 29, LoginRepeat = 1, TransactionTimeout = 10 }, host);
            Draft draft = ProfitAppTests.Sale(100m, 50m);

            // As the bill's payment (Master.8.2) opens it; Alt+C is the card payment, which opens the terminal dialog.
            var paids = new Paids(host, terminal, fiscal, draft.Items.Total, deposit, fiscal.PaidBorder, fiscal.PaidHeader, false,
                Albeno.Pos.SCO.GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(draft, host.User.Point.StaticItems.GetInteger(StaticItemType.PaymentAdditionalUI)),
                new SetBacksReturnedGoods(), new PaymentImplemeterFactory().Create(host.User.Point.Sector.PaymentTaxFree, draft, null));
            When<EftPayment>(f => Key(f, Keys.Escape));
            Show(paids, f => { Alt(f, Keys.C); Key(f, Keys.Escape); });
            Assert.Null(paids.Result);

            // The instant payment the payment form opens for its submethod, with the form as the payment validator.
            var instant = new InstantPayment(host, 150m, paids, false, fiscal);
            Assert.Equal(DialogResult.Cancel, Show(instant, f => Key(f, Keys.Escape)));

            using (var master = new Master(new PosConfigurationManagerFactory().Create().Create()))
            {
                // The gift card sale (Master.16), and the cash deposit (Master.10) after its start read the printer's deposit.
                var gift = new GiftCard(host, terminal, master, false, fiscal, false);
                Show(gift, f => Key(f, Keys.Escape));
                Assert.Null(gift.Result);
            }
            var deposits = new Deposits(host, fiscal, host.User.Ptr);
            Assert.Null(deposits.Start());
            Show(deposits, f => Key(f, Keys.Escape));
        }

        /// <summary>The test printer, with the amounts it is asked to book as deposits (0 reads its status).</summary>
        private class BookingPrinter : Fp000, IFiscal
        {
            internal readonly List<decimal> Booked = new List<decimal>();

            Errors IFiscal.Deposit(Deposit deposit, decimal amount)
            {
                Booked.Add(amount);
                return base.Deposit(deposit, amount);
            }
        }

        [Fact]
        public void ACorrectedOpeningDepositIsTakenOffThePrinterAsOnTheServer()
        {
            // The deposit of an on-line fiscalization till with nothing sold yet (OnLineDepositUpdate): the printer's status
            // (fp000's 100000) is booked off on the server against the out entry and then on the printer, which the message
            // tells; then the 500 keyed.
            Host host = Till();
            var printer = new BookingPrinter();
            var deposits = new Deposits(host, printer, host.User.Ptr);
            deposits.StartOnDemand(DepositOnLineType.DepositInCorrection);
            When<Albeno.Pos.UI.Forms.Message>(f => Key(f, Keys.Escape));
            Show(deposits, f => { Type(f, "500"); Press(f, "OnEnter"); });
            Assert.Equal(new[] { 0m, 500m, -100000m }, printer.Booked);
        }

        [Fact]
        public void RefundArchiveAndJournalDialogsShowTheTillsRecords()
        {
            Host host = Till();
            IFiscal fiscal = Printer();
            var deposit = new Deposit();
            Assert.Null(fiscal.Deposit(deposit, 0));
            using (var master = new Master(new PosConfigurationManagerFactory().Create().Create()))
            {
                // Refund by receipt (Master.9.2's split refund): the receipt number typed and Enter looks it up; the stand-in
                // answers sp_posGetStavkeRacuna with no rows, so the refusal is shown, then Escape leaves.
                When<Backs>(f =>
                {
                    When<Albeno.Pos.UI.Forms.Message>(m => Key(m, Keys.Escape));
                    Type(f, "999999");
                    Key(f, Keys.Enter);
                    Key(f, Keys.Escape);
                });
                Run(() => new BacksReceipt(3, 195, host, fiscal, deposit, new LoyaltyLoyaltyCardValidator(master, host, new LoyaltyCardConfigurator()), "127.0.0.1", new SetBacksReturnedGoods()).Execute(master));

                // The archive of card transactions: the choice, then the search for a day, whose terminal list the till reads at once.
                When<PosTransactionArchiveChoise>(f =>
                {
                    When<MessageAlert>(m => Key(m, Keys.Escape));
                    When<PosTransactionPrintLogOptional>(o => { When<Permit>(p => Key(p, Keys.F11)); Key(o, Keys.Escape); });
                    Type(f, DateTime.Today.ToString("ddMMyyyy"));
                    Key(f, Keys.Enter);
                    Key(f, Keys.Escape);
                });
                Run(() => new PosTransactionArchive().Choice(host, master, fiscal));
            }

            // The list of the day's card transactions that PosTransactionPrintLogOptional opens for a terminal, as Host reads the log.
            var parameters = new PosTransactionPrintLogParameters("TID00001", DateTime.Today, string.Empty, 0m, (int)host.User.Point.Sector.Ptr);
            var transactions = new List<AuthorizationReponse> { new AuthorizationReponse { AuthorizationCode = "123456", CardType = "VISA", CardNumber = "************1234", TransactionNumber = "17" } };
            Show(new PosTransactionPrintLogList(host, transactions, parameters, fiscal), f => Key(f, Keys.Escape));

            Show(new Journal(host, esir.Server), f => Key(f, Keys.Escape));
            Show(new StatusVouchersCheckChange(host, host.User.Ptr), f => Key(f, Keys.Escape));
            Show(new TextBoxInputReader(InputReaderLayoutType.MScan, host), f => Key(f, Keys.Escape));
        }

        [Fact]
        public void PartnerAndAdvanceDialogsListWhatTheTillFinds()
        {
            Host host = Till();
            using (var master = new Master(new PosConfigurationManagerFactory().Create().Create()))
            {
                // The partner search (Master.13): a name typed and Enter lists what sp_posGlobalPartner finds (the stand-in: none),
                // Escape goes back to the search and Escape again leaves without a partner.
                var partners = new Partners(host, master, false);
                Show(partners, f => { Type(f, "MARKO"); Key(f, Keys.Enter); Key(f, Keys.Escape); Key(f, Keys.Escape); });
                Assert.Equal(Partners.ResultStatusType.Cancel, partners.ResultStatus);

                var persons = new Persons(host, master);
                Show(persons, f => Key(f, Keys.Escape));
                Assert.Equal(Persons.ResultStatusType.Cancel, persons.ResultStatus);

                // The advances' fiscalization (Master.4): registration (F11), then the partner, who is not chosen here.
                When<Permit>(f =>
                {
                    When<Partners>(p => { Type(p, "MARKO"); Key(p, Keys.Enter); Key(p, Keys.Escape); Key(p, Keys.Escape); });
                    Key(f, Keys.F11);
                });
                Errors errors = new Errors(0);
                Run(() => errors = new ProcessAdvances(master, host, esir.Server).Execute());
                Assert.Null(errors);

                // A VAT-exempt buyer (an embassy) at the close of a receipt: its PIB alone (Alt+F7 on the first choice), then the
                // buyer's optional field, whose list EmbassyPartners asks for (validator type Srb) holds no entries: the
                // cashier leaves it (Escape) and the receipt is refused as the code says.
                var draft = ProfitAppTests.Sale(1200m);
                draft.PartnerInfoOnDocument = new PartnerInfo("AMBASADA", "Bulevar 1", "11000", "Beograd", 100000001, string.Empty, true);
                var basket = new Albeno.Pos.Basket { Total = 1200m };
                var embassy = new EmbassyPartners();
                When<PredefinedListBuyerIdHelper>(f => Alt(f, Keys.F7));
                When<PredefinedListTextBoxInput>(f => Key(f, Keys.Escape));
                Run(() => errors = embassy.EmbassyPartnersManage(host, basket, master, draft, EmbassyDateUserYearType.DocumentImport, new BuyersIdButtonChoiceResulter().Create(host, master, Printer())));
                Assert.Equal("Niste izabrali podatak /opciono polje kupca/", errors.Message);
                Assert.False(embassy.ReduceTax);
            }

            // The partner's advances as IServer.Advances lists them (AdvanceFiscalManagerRs opens the list at the receipt's close).
            var advances = new ResultCollection();
            advances.Add(new Result(55, 55, "AVANS 55", "1200,00", new object[] { "200,00", false, 1200m, 200m, "AV-55", DateTime.Today, 55L, string.Empty, "RS-AV-55" }));
            var payments = new AdvancePayments(advances, new DraftTaxCalculatorOnBasket(ProfitAppTests.Sale(1500m).Items), host, esir.Server);
            When<Permit>(f => Key(f, Keys.F11));
            Show(payments, f => Key(f, Keys.Escape));
            Assert.True(payments.Abort);

            var fiscals = new ResultCollection();
            fiscals.Add(new Result(56, 56, "AVANS 56", "600,00", new object[] { "100,00", false, 600m, 100m, "AV-56", DateTime.Today, 56L, string.Empty, "RS-AV-56", 0, "0" }));
            When<Permit>(f => Key(f, Keys.F11));
            Show(new AdvanceFiscals(fiscals, host, ProcessAdvancesType.Fiscalize, esir.Server), f => Key(f, Keys.Escape));
        }

        [Fact]
        public void CouponAndLoyaltyDialogsTakeTheirCodesAndCards()
        {
            Host host = Till();
            var manager = new ReceiptModifiersManager(host);
            var coupons = new List<string>();
            var receipts = new Albeno.Pos.UI.Controls.Receipts();
            var entry = new BarcodeCoupons(manager, coupons, host.User.Point.BarcodeBillFixedPart, new LogOnPosFactory().CreateMLP(host), receipts);
            Show(entry, f => { Type(f, "9000000105000003"); Key(f, Keys.Enter); Key(f, Keys.Escape); });
            Assert.Empty(coupons);

            var discount = new BarcodeBillDiscountDiscount(3, "000003", 0m, false, false, "RSD", new BillDiscountAdditionalSlip(false, 0m, string.Empty, false),
                new BarCodeDiscountOnLine(), false, "Kupon 5%", null);
            var manual = new List<IDiscountBarCode> { new DiscountBarCodeBillDiscount(discount, 5m, DateTime.Today, DateTime.Today.AddDays(7), "9000000105000003", true) };
            var chooser = new BarcodeDiscountManual(new DiscountBarCodeBillDiscountManualLayout(manual, coupons), manager, coupons);
            When<Albeno.Pos.UI.Forms.Message>(m => Key(m, Keys.Escape));
            Show(chooser, f => { Key(f, Keys.Enter); Key(f, Keys.Escape); });
            Assert.Empty(coupons);

            // The coupons a GarraNor card may still take after the sale (LoyaltyGarraNorValidator), from the card service's answer.
            var card = new LoyaltyCardHelperUtil.LoyaltyCardInfo
            {
                CardNumber = "1000001",
                Customer = new LoyaltyCardHelperUtil.Customer { Name = "Marko Markovic" },
                Vouchers = new List<LoyaltyCardHelperUtil.Voucher> { new LoyaltyCardHelperUtil.Voucher { ID = "2000000000017", Amount = 500m, ValidFrom = DateTime.Today, ValidThru = DateTime.Today.AddMonths(1) } },
                VoucherStat = new LoyaltyCardHelperUtil.VoucherStatistics { AvailableForIssue = 2, Total = 1 }
            };
            GarraNorInfoResponce info = GarraNorInfoResponseConverter.Convert(card);
            When<Permit>(f => Key(f, Keys.F11));
            Show(new ValidateCoupons(info.VoucherStat.AvailableForIssue, info, host, Guid.NewGuid()), f => Key(f, Keys.Escape));

            // A SuperCard till: the card is read (typed and Enter in the card dialog) and identified at the SuperCard service
            // (stand-in; the configuration is the one LoyaltyCardValidatorFactory builds, with the credentials decrypted, as the
            // placeholder key cannot), then the loyalty button shows the card's form, which the cashier keeps (F11).
            int port = Albeno.Tests.Support.Ports.Free();
            using (new StandIns.Services.SuperCard(port, "pos", "secret", "9000001:K100"))
            using (var master = new Master(new PosConfigurationManagerFactory().Create().Create()))
            {
                host.User.Point.RegexLoyaltyRegisterPrompt = new List<string> { "^9[0-9]{6}$" };
                var configuration = new LoyaltyCardConfigurator { TimeOutMillisec = 5000, ApiUser = "pos", ApiPassword = "secret", CurrencyCode = host.User.Point.Sector.Unit.CurrencyDisplayShortName,
                    ProductCode = "1", UnitCode = "KOM", Istest = false, LoyaltyServicePath = "http://127.0.0.1:" + port + "/" };
                var validator = new LoyaltySuperCardValidator(master, host, configuration, null, new VReceiptExecutorFactory().Create(new PosConfigurationManagerFactory().Create().CreatePrinter("fp000")));
                When<CardDialog>(f => { Type(f, "9000001"); Key(f, Keys.Enter); });
                bool identified = false;
                Run(() => identified = validator.Identify());
                Assert.True(identified, validator.MessageGUI);
                Assert.Equal("9000001", validator.CardNumber);

                When<Albeno.Pos.UI.Forms.SuperCard>(f => Key(f, Keys.F11));
                DialogResult kept = DialogResult.None;
                Run(() => kept = CardFormFactory.Get(LoyaltyCardType.SuperCard).ShowCardForm(master, validator, Printer(), host));
                Assert.Equal(DialogResult.OK, kept);
            }
        }
    }
}
