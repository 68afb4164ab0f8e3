/*
 * Builds the VR_API receipt model, PDFVReceipt, either as a blank template or filled from a sale
 * draft and the host's company data. Each public entry point first creates a VReceiptStringsRS and
 * stores it and its captions in the two fields, then calls its private builder, which reads those
 * fields. The builders therefore depend on that setup order. The filled receipt groups draft items
 * by fiscal tariff into TaxRatesValue accumulators. From these it emits the VAT lines, the amount
 * to pay, the payment lines, a difference line and a footer.
 */
using Albeno.Pos.SCO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VR_API.CLASS_OBJECT;
using VR_API.STRINGS;
namespace Albeno.Pos.LoyaltyWeb
{
    internal class GenerateReceiptStringCollection
    {
        /// <summary>
        /// Set afresh by each public entry point before building; supplies the tariff string for
        /// each fiscal tariff and the caption set stored in receiptCaption.
        /// </summary>
        private IVReceiptStrings receiptString;
        private IVReceiptCaption receiptCaption;

        /// <summary>
        /// Fills header, info, items, VAT, payments and footer from the draft and host; unlike
        /// InitReceipt, this path leaves AdditionalInfo unset.
        /// </summary>
        public PDFVReceipt SetStringCollection(Draft draft, Hosts.Host host)
        {
            receiptString = new VReceiptStringsRS();
            receiptCaption = receiptString.GetCaptions();
            return getReceipt(draft, host);
        }

        /// <summary>
        /// Returns a placeholder receipt with empty text, zero amounts, the current time and a new
        /// GUID, not tied to any draft.
        /// </summary>
        public PDFVReceipt InitStringCollection()
        {
            receiptString = new VReceiptStringsRS();
            receiptCaption = receiptString.GetCaptions();
            return InitReceipt();
        }

        /// <summary>
        /// Every list is given exactly one blank entry rather than being left empty; the total and
        /// the single payment line use the fixed captions written here, flagged Total and
        /// PaymentLineAfterItems.
        /// </summary>
        private PDFVReceipt InitReceipt()
        {
            PDFVReceipt Receipt = new PDFVReceipt();
            PDFVReceiptHeader Header = new PDFVReceiptHeader();
            Header.HeadCaption = string.Empty;
            Header.HeadSubCaptions = new string[] { string.Empty }; ;
            Header.HeaderSectionText = new List<string>();
            Header.HeaderSectionText.Add(string.Empty);
            PDFVReceiptInfo ReceiptInfo = new PDFVReceiptInfo();
            ReceiptInfo.ReceiptNo = string.Empty;
            ReceiptInfo.ReceiptDateTime = DateTime.Now;
            ReceiptInfo.Cashier = string.Empty;
            PDFVReceiptItem Item = new PDFVReceiptItem();
            IList<PDFVReceiptItem> Items = new List<PDFVReceiptItem>();
            Item.Name = string.Empty;
            Item.Quantity = 0m;
            Item.Price = 0m;
            Item.TarrifFlag = string.Empty;
            Items.Add(Item);
            IList<PDFVReceiptPayment> Payments = new List<PDFVReceiptPayment>();
            PDFVReceiptPayment Payment = new PDFVReceiptPayment();
            Payment.Name = "ЗА УПЛАТУ:";
            Payment.Amount = string.Empty;
            Payment.PdfVReceiptPaymentFlag = VR_API.ENUM.PDFVReceiptPaymentFlag.Total;
            Receipt.Total = Payment;
            Payment = new PDFVReceiptPayment();
            Payment.Name = "УПЛАћЕНО:";
            Payment.Amount = string.Empty;
            Payment.PdfVReceiptPaymentFlag = VR_API.ENUM.PDFVReceiptPaymentFlag.PaymentLineAfterItems;
            Payments.Add(Payment);
            Receipt.Header = Header;
            Receipt.ReceiptInfo = ReceiptInfo;
            Receipt.ReceiptItems = Items;
            Receipt.Payments = Payments;
            IList<string> Footer = new List<string>();
            Footer.Add(string.Empty);
            Receipt.Footer = Footer;
            PDFVReceiptVAT Vat = new PDFVReceiptVAT();
            IList<PDFVReceiptVAT> Vats = new List<PDFVReceiptVAT>();
            Vat.Name = "СЂ:";
            Vat.Amount = 0m;
            Vat.DisplayNear = string.Empty;
            Vat.DisplayFar = string.Empty;
            Vats.Add(Vat);
            Receipt.VATS = Vats;
            PDFVReceiptAdditionalInfo AdditionalInfo = new PDFVReceiptAdditionalInfo();
            AdditionalInfo.LoyaltyCardNumber = string.Empty;
            AdditionalInfo.SectorId = string.Empty;
            AdditionalInfo.SectorName = string.Empty;
            AdditionalInfo.LoyaltyPoint = string.Empty;
            AdditionalInfo.ReceiptTotal = 0m;
            AdditionalInfo.GUIDReceipt = Guid.NewGuid();
            AdditionalInfo.Line1 = string.Empty;
            Receipt.AdditionalInfo = AdditionalInfo;
            return Receipt;
        }

        /// <summary>
        /// Items are read in draft order, but VAT blocks are ordered by tariff; the amount to pay
        /// is the sum of the per-tariff totals, not a value read from the draft.
        /// </summary>
        private PDFVReceipt getReceipt(Draft draft, Hosts.Host host)
        {
            PDFVReceipt Receipt = new PDFVReceipt();
            PDFVReceiptHeader Header = new PDFVReceiptHeader();
            Hosts.CompanyData cd = new Hosts.CompanyData();
            // CompanyNameShort and DepartmentName are upper-cased with the current culture; a null
            // in either throws NullReferenceException.
            cd = host.GetCompany;
            Header.HeadCaption = cd.CompanyNameShort.ToUpper();
            Header.HeadSubCaptions = new string[] { cd.Address, cd.City };
            Header.HeaderSectionText = new List<string>();
            Header.HeaderSectionText.Add(cd.DepartmentName.ToUpper());
            Header.HeaderSectionText.Add(cd.DepartmentAddress);
            Header.HeaderSectionText.Add(cd.DepartmentCity);
            Header.HeaderSectionText.Add(string.Format("{0}: {1}", receiptCaption.PIB, cd.TaxID));
            // The fifth header line pairs the IBFM caption with the fp.serial value returned by
            // Setup.Get.
            Header.HeaderSectionText.Add(string.Format("{0}: {1}", receiptCaption.IBFM, Setup.Get("fp.serial", "xxxxx")));

            PDFVReceiptInfo ReceiptInfo = new PDFVReceiptInfo();
            // Invariant culture keeps group separators out of the numbers; PosNumber 3 and Receipt
            // 125 give "[3-124]".
            ReceiptInfo.ReceiptNo = string.Format("[{0}-{1}]", host.PosNumber.ToString(System.Globalization.CultureInfo.InvariantCulture), (host.User.Point.Receipt - 1).ToString(System.Globalization.CultureInfo.InvariantCulture));
            ReceiptInfo.ReceiptDateTime = DateTime.Now;
            ReceiptInfo.Cashier = string.Format("{0}: {1}", receiptCaption.KASIR, host.User.Name);
            PDFVReceiptItem Item;
            IList<PDFVReceiptItem> Items = new List<PDFVReceiptItem>();
            List<TaxRatesValue> TarrifRates = new List<TaxRatesValue>();
            string TarrifString;
            // Each item adds its price and count to its tariff's accumulator, which is created the
            // first time that tariff is seen.
            foreach (DraftItem di in draft.Items)
            {
                TarrifString = receiptString.GetTariff(di.Fiscal.Tariff);
                var list = TarrifRates.Where(item => item.tarrif == di.Fiscal.Tariff).ToList();
                if (list.Count == 0)
                    TarrifRates.Add(new TaxRatesValue(TarrifRates.Count + 1, di.Fiscal.Tariff, GetPercentageFromCompanyConfiguration(di.Fiscal.Tariff, cd.TaxRates, di.TaxPercentage)));
                // The query is repeated because the first result was empty when the tariff was
                // just added; since each tariff is added at most once, list[0] is its only
                // accumulator.
                list = TarrifRates.Where(item => item.tarrif == di.Fiscal.Tariff).ToList();
                list[0].AddTotal(di.Fiscal.Price, di.Count);
                list[0].AddTarrifString(TarrifString);
                Item = new PDFVReceiptItem();

                // Collapses CRLF, lone CR and lone LF to one space each, so "Milk\r\n1L" prints as
                // "Milk 1L" on one line.
                Item.Name = Regex.Replace(di.Fiscal.Name, "\\r\\n?|\\n", " ");
                Item.Quantity = di.Count;
                Item.Price = di.Fiscal.Price;

                Item.TarrifFlag = TarrifString;
                Items.Add(Item);
            }
            PDFVReceiptVAT Vat = new PDFVReceiptVAT();
            IList<PDFVReceiptVAT> Vats = new List<PDFVReceiptVAT>();
            // Sorting by Tarrif makes all four per-tariff blocks list tariffs in the same order,
            // whatever the item order.
            var orderedTarrifRates = TarrifRates.OrderBy(f => f.Tarrif);
            List<TaxRatesValue > ListtarrifRates = orderedTarrifRates.ToList();
            // Rate block: each line reads as S_VAT_PREFIX, the tariff string, ": ", then the rate
            // with two decimals and "%", all in DisplayNear.
            foreach (TaxRatesValue tr in ListtarrifRates)
            {
                Vat = new PDFVReceiptVAT();
                Vat.Name = receiptCaption.S_VAT_PREFIX + tr.TarrifString + ": ";
                Vat.Amount = tr.RateTax;
                Vat.DisplayNear = Vat.Name + " " + Vat.Amount.ToString("N2", Formats.Digits.LocalFull) + "%";
                Vats.Add(Vat);
            }
            decimal TaxTotal = 0;
            // Tax block: one line per tariff with ValueTaxFiscal on the far side, summed into
            // TaxTotal for the line that follows.
            foreach (TaxRatesValue tr in ListtarrifRates)
            {
                Vat = new PDFVReceiptVAT();
                Vat.Name = receiptCaption.P_VAT_PREFIX + tr.TarrifString + ": ";
                Vat.Amount = tr.ValueTaxFiscal;
                Vat.DisplayNear = Vat.Name;
                Vat.DisplayFar = Vat.Amount.ToString("N2", Formats.Digits.LocalFull);
                Vats.Add(Vat);
                TaxTotal = TaxTotal + tr.ValueTaxFiscal;
            }
            //porez ukupno
            Vat = new PDFVReceiptVAT();
            Vat.Name = string.Format("{0}: ", receiptCaption.PT_VAT_PREFIX);
            Vat.Amount = TaxTotal;
            Vat.DisplayNear = Vat.Name;
            Vat.DisplayFar = Vat.Amount.ToString("N2", Formats.Digits.LocalFull);
            Vats.Add(Vat);
            // TaxTotal is reused; from here it accumulates the per-tariff Total values and then
            // serves as the receipt total for the amount to pay and the difference line.
            TaxTotal = 0;
            foreach (TaxRatesValue tr in ListtarrifRates)
            {
                Vat = new PDFVReceiptVAT();
                Vat.Name = receiptCaption.E_VAT_PREFIX + tr.TarrifString + ": ";
                Vat.Amount = tr.Total;
                Vat.DisplayNear = Vat.Name;
                Vat.DisplayFar = Vat.Amount.ToString("N2", Formats.Digits.LocalFull);
                Vats.Add(Vat);
                TaxTotal = TaxTotal + tr.Total;
            }
            Vat = new PDFVReceiptVAT();
            Vat.Name = string.Format("{0}: ", receiptCaption.ET_VAT_PREFIX);
            Vat.Amount = TaxTotal;
            Vat.DisplayNear = Vat.Name;
            Vat.DisplayFar = Vat.Amount.ToString("N2", Formats.Digits.LocalFull);
            Vats.Add(Vat);
            Receipt.VATS = Vats;

            IList<PDFVReceiptPayment> Payments = new List<PDFVReceiptPayment>();
            PDFVReceiptPayment Payment = new PDFVReceiptPayment();
            Payment.Name = string.Format("{0}:", receiptCaption.FOOTER_ZA_UPLATU);
            Payment.Amount = TaxTotal.ToString("N2", Formats.Digits.LocalFull);
            Receipt.Total = Payment;
            // Payments of a type other than cheque, card or cash get no Name or NameLanguage, only
            // the None flag and the amount.
            foreach (Payment p in draft.Payments)
            {
                Payment = new PDFVReceiptPayment();
                Payment.PdfVReceiptPaymentFlag = VR_API.ENUM.PDFVReceiptPaymentFlag.None;
                if (p.Fiscal == Devices.PaymentType.Cheque)
                {
                    Payment.Name = string.Format("{0}:", receiptCaption.FOOTER_CEK);
                    Payment.NameLanguage = "Cheque";
                }
                if (p.Fiscal == Devices.PaymentType.Card)
                {
                    Payment.Name = string.Format("{0}:", receiptCaption.FOOTER_KARTICA);
                    Payment.NameLanguage = "Card";
                }
                if (p.Fiscal == Devices.PaymentType.Cash)
                {
                    Payment.Name = string.Format("{0}:", receiptCaption.FOOTER_GOTOVINA);
                    Payment.NameLanguage = "Cash";
                }
                Payment.Amount = p.Total.ToString("N2", Formats.Digits.LocalFull);
                Payments.Add(Payment);
            }
            Payment = new PDFVReceiptPayment();
            Payment.Name = string.Format("{0}:", receiptCaption.FOOTER_UPLACENO);
            // The paid line uses the draft's payment total, flagged Total.
            Payment.Amount = draft.Payments.Total.ToString("N2", Formats.Digits.LocalFull);
            Payment.PdfVReceiptPaymentFlag = VR_API.ENUM.PDFVReceiptPaymentFlag.Total;
            Payments.Add(Payment);
            Payment = new PDFVReceiptPayment();
            Payment.PdfVReceiptPaymentFlag = VR_API.ENUM.PDFVReceiptPaymentFlag.PaymentLineAfterItems;
            // With a total of 850, paying 1000 shows 150 under FOOTER_POVRACAJ, while paying 800
            // shows 50 under FOOTER_KUSUR; Math.Abs keeps the amount positive either way.
            if (draft.Payments.Total < TaxTotal)
                Payment.Name = string.Format("{0}:", receiptCaption.FOOTER_KUSUR);
            else
                Payment.Name = string.Format("{0}:", receiptCaption.FOOTER_POVRACAJ);
            Payment.Amount = Math.Abs(draft.Payments.Total - TaxTotal).ToString("N2", Formats.Digits.LocalFull);
            Payments.Add(Payment);
            IList<string> Footer = new List<string>();
            Footer.Add(ReceiptInfo.Cashier);
            // The date is appended with DateTime's default current-culture text, not the
            // Formats.Digits.LocalFull format used for amounts.
            Footer.Add(string.Format("{0}: ", receiptCaption.FOOTER_DATUM_RACUNA) + ReceiptInfo.ReceiptDateTime);
            Footer.Add(receiptCaption.FOOTER_OBAVESTENJE);
            Receipt.Header = Header;
            Receipt.ReceiptInfo = ReceiptInfo;
            Receipt.ReceiptItems = Items;
            Receipt.Payments = Payments;
            Receipt.Footer = Footer;
            return Receipt;
        }

        /// <summary>
        /// The first configured rate whose Code equals the tariff wins; with no match the item's
        /// rate is returned, and a null rates list throws in the foreach.
        /// </summary>
        private decimal GetPercentageFromCompanyConfiguration(int fiscalTariff, System.Collections.Generic.IList<Devices.ThermalPrinter.TaxRate> rates, decimal rate)
        {
            foreach (var r in rates)
            {
                if (r.Code == fiscalTariff)
                    return r.Rate;
            }
            return rate;
        }
    }
}
