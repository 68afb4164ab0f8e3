using System;
using System.Collections.Generic;
using Albeno.Fiscal.Srb;
using Albeno.Tests.Support;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.FiscalSrb
{
    public class AlbenoFiscalHelperSrbTests
    {
        [Fact]
        public void InitializeVerifyPinAndSignTwoItemSale()
        {
            using (var service = new FiscalServiceSrb(Ports.Free(), "4321"))
            {
                var init = AlbenoFiscalHelperSrb.Initialize("", 1, 1, "http://127.0.0.1:" + service.Port + "/", 1, 1,
                    new Dictionary<int, string> { { 1, "Cash" } }, AlbenoFiscalHelperSrb.PaperSizeEnum.Size42);
                Assert.Null(init[AlbenoFiscalHelperSrb.SDCType.SYVEREL]);
                Assert.True(AlbenoFiscalHelperSrb.EsirData.LPFRInitialised);

                var status = AlbenoFiscalHelperSrb.GetStatus();
                Assert.True(status.IsOK);
                Assert.True(status.isPinRequired);

                Assert.Equal(CodeTypeEnum.Error, AlbenoFiscalHelperSrb.VerifyPin("1111").VPIN_GSC.GetDescription().CodeType);
                Assert.Equal("0100", AlbenoFiscalHelperSrb.VerifyPin("4321").VPIN_GSC);
                Assert.False(AlbenoFiscalHelperSrb.GetStatus().isPinRequired);

                var sale = new InvoiceFiscalizationRequest
                {
                    dateAndTimeOfIssue = DateTime.Now, cashier = "Marko", invoiceNumber = "K1-17",
                    invoiceType = InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal,
                    transactionType = InvoiceFiscalizationRequest.TransactionTypeEnum.Sale,
                    items = new List<InvoiceFiscalizationRequest.Item>
                    {
                        new InvoiceFiscalizationRequest.Item { gtin = "8600000000017", name = "Hleb", quantity = 2, unitPrice = 65.50m, totalAmount = 131.00m, labels = new List<string> { "Е" } },
                        new InvoiceFiscalizationRequest.Item { gtin = "8600000000024", name = "Sok", quantity = 1, unitPrice = 189.99m, totalAmount = 189.99m, labels = new List<string> { "Ђ" } },
                    },
                    payment = new List<InvoiceFiscalizationRequest.Payment> { new InvoiceFiscalizationRequest.Payment { paymentType = InvoiceFiscalizationRequest.PaymentTypeEnum.Cash, amount = 500m } },
                };
                string requestId = Guid.NewGuid().ToString();
                var signed = AlbenoFiscalHelperSrb.SignInvoice(sale, requestId, "sr-Cyrl-RS", Guid.NewGuid());

                Assert.True(signed.IsOK, signed.errorMessage);
                // Read through a BaseResponse reference, as shared response handling does, IsOK is the response's own.
                Assert.True(((BaseResponse)signed).IsOK);
                Assert.Equal(320.99m, signed.totalAmount);
                Assert.Equal(11.9091m, signed.taxItems.Find(t => t.label == "Е").amount);
                Assert.Equal(31.665m, signed.taxItems.Find(t => t.label == "Ђ").amount);
                Assert.Equal("1/1NS", signed.invoiceCounter);
                // The change line is the client's: written after the payments, before the separator.
                Assert.Contains(string.Join(Environment.NewLine, "Готовина:                         500,00", "Повраћај:                         179,01", "===="), signed.journal);
                Assert.Equal(signed.invoiceNumber, AlbenoFiscalHelperSrb.GetLastSignedInvoice(requestId, sale, "sr-Cyrl-RS").invoiceNumber);
            }
        }
    }
}
