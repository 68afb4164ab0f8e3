using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// Unused discount coupons at the payment (Master.CheckUnusedBarcodes and its policies): a store whose setting 8844
    /// (EnableDiscountCouponActivation) is 2 offers the coupon discounts activated by choice at the cash key; a coupon a
    /// receipt does not reach the minimum of is listed with its reason, End goes back to the receipt, Choose to the payment.
    /// </summary>
    [Collection("PosTill")]
    public class CouponTests
    {
        // Bill coupon (BillDiscountBarcodeParser): 9, serial 0000001, not unique, 5 %, discount 000003, valid to 31.12.29, no minimum of its own.
        const string Coupon = "9000000100500000331122900000";

        readonly TillFixture fixture;

        public CouponTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>The back office's settings: 8844, and the coupon discount 000003 activated by choice with its code and minimum.</summary>
        void Store(string activation, bool byChoice, string coupon, decimal minimum) => fixture.ChangeData(false, tables =>
        {
            Set(tables, "pos_StaticneStavke", "Fk_StaticneStavke", 8844, "Parametar", activation);
            Set(tables, "pos_AkcijaZaglavlje", "Fk_Akcije", 3, "AktivacijaIzborom", byChoice);
            Set(tables, "pos_AkcijaZaglavlje", "Fk_Akcije", 3, "BarCodePopusta", coupon);
            Set(tables, "pos_AkcijaZaglavlje", "Fk_Akcije", 3, "MinIznosRacuna", minimum);
        });

        /// <summary>A column of the row whose key column holds key (the seed's rows are objects, the live file's arrays).</summary>
        static void Set(JObject tables, string name, string keyColumn, int key, string column, JToken value)
        {
            JToken table = TillFixture.Table(tables, name);
            var columns = table["columns"].Select(c => ((string)c).Split(' ')[0]).ToList();
            JToken row = table["rows"].First(r => (int)(r is JObject ? r[keyColumn] : r[columns.IndexOf(keyColumn)]) == key);
            if (row is JObject) row[column] = value; else row[columns.IndexOf(column)] = value;
        }

        [Fact]
        public void ACouponBelowItsMinimumIsListedWithItsReasonAndChosenToPay()
        {
            Store("2", true, Coupon, 1000m);
            try
            {
                Window till = fixture.LogOn();
                till.Type("1001\n");
                // Cash offers the bill coupons; the coupon is chosen, and the receipt's 65.00 is under the discount's 1000.
                till.Answer("ManualDiscountButtonChoice", "OnEnter");
                till.Answer("BarcodeDiscountManual", "OnEnter");
                till.Answer("BarcodesNotUsed", "OnEscape");
                till.Type("^X");
                Assert.Contains(till.Seen(), s => s.StartsWith("BarcodesNotUsed:") && s.Contains(Coupon + "  Insufficient bill amount"));
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                Assert.Equal("1", till.Read("Ptr"));
                Assert.Equal("1", till.Read("receiptsMaster.Receipt.Items.Count"));

                // Cash again: the coupon kept, Choose goes on to the payment without its discount.
                till.Answer("ManualDiscountButtonChoice", "OnEscape");
                till.Answer("BarcodesNotUsed", "OnEnter");
                var header = fixture.PayCash(till, "100");
                Assert.Contains(till.Seen(), s => s.StartsWith("BarcodesNotUsed:") && s.Contains(Coupon));
                Assert.Equal(65m, (decimal)header[7]);
            }
            finally
            {
                Store("0", false, "", 0m);
            }
        }
    }
}
