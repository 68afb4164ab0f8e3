/*
 * Builds a copy of an invoice fiscalization request with the internal ep-prefixed fields cleared
 * before it is sent on. Each copy is made by a JSON round trip of the request. For the sr-Cyrl-BA
 * language, PreProcessRequest first takes any change out of the payments. PreProcessRequestV2
 * moves the discount data into the standard discount fields instead of just dropping it.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using System.Linq;

namespace Albeno.Fiscal.Srb
{
    public partial class AlbenoFiscalHelperSrb
    {
        private static InvoiceFiscalizationRequest PreProcessRequest(InvoiceFiscalizationRequest req, String language)
        {
            if (language == "sr-Cyrl-BA")
            {
                // Change exists only when the funds received exceed the sum of item totals. If
                // epPrimljenoSredstava is null, the lifted comparison is false and no adjustment
                // happens.
                if (req.epPrimljenoSredstava > req.items.Sum(p => p.totalAmount))
                {
                    // Example: items total 80 and 100 is received, so rest is 20.
                    decimal rest = req.epPrimljenoSredstava.Value - req.items.Sum(p => p.totalAmount).Value;
                    // This changes the payments of the caller's req itself, before the clone is
                    // made.
                    for (int i = 0; i < req.payment.Count; i++)
                    {
                        InvoiceFiscalizationRequest.Payment payment = req.payment[i];
                        // Only the first Cash payment is adjusted. With rest 20, a cash amount of
                        // 50 becomes 30. A cash amount of 15 is removed, leaving rest 5. A null
                        // amount matches neither branch.
                        if (payment.paymentType == InvoiceFiscalizationRequest.PaymentTypeEnum.Cash)
                        {
                            if (payment.amount > rest)
                            {
                                payment.amount -= rest;
                                rest = 0;
                            }
                            else if (payment.amount <= rest)
                            {
                                rest = rest - payment.amount.Value;
                                req.payment.RemoveAt(i);
                            }
                            // The loop stops after the first cash payment even if change remains.
                            // Removing an entry at i is harmless here because the loop exits at
                            // once.
                            break;
                        }
                    }
                    // Leftover change is taken from the remaining payments in list order. With
                    // rest 5 and a next payment of 30, that payment becomes 25.
                    if (rest > 0)
                    {
                        for (int i = 0; i < req.payment.Count; i++)
                        {
                            InvoiceFiscalizationRequest.Payment payment = req.payment[i];
                            if (payment.amount > rest)
                            {
                                payment.amount -= rest;
                                rest = 0;
                                break;
                            }
                            else if (payment.amount <= rest)
                            {
                                rest = rest - payment.amount.Value;
                                req.payment.RemoveAt(i);
                                // The index is stepped back so the entry that shifted into slot i
                                // after RemoveAt is not skipped.
                                i--;
                            }

                        }
                    }
                }
                // The serialize and deserialize pair gives an independent copy, so clearing fields
                // below leaves req untouched. Under Ignore, default-valued properties are left out
                // of the JSON.
                var json = JsonConvert.SerializeObject(req, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                var reqClone = JsonConvert.DeserializeObject<InvoiceFiscalizationRequest>(json, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                // The received-funds and discount fields are cleared only on the copy, so the
                // request sent on lacks them.
                reqClone.epPrimljenoSredstava = null;
                foreach (var item in reqClone.items)
                {
                    item.epDiscountName = null;
                    item.epDiscountPrice = null;
                    item.epTotalDiscount = null;
                }
                return reqClone;
            }
            else
            {
                var json = JsonConvert.SerializeObject(req, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                var reqClone = JsonConvert.DeserializeObject<InvoiceFiscalizationRequest>(json, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                reqClone.epPrimljenoSredstava = null;
                foreach (var item in reqClone.items)
                {
                    item.epDiscountName = null;
                    item.epDiscountPrice = null;
                    item.epTotalDiscount = null;
                }
                return reqClone;
            }

        }

        private static InvoiceFiscalizationRequest PreProcessRequestV2(InvoiceFiscalizationRequest req, String language)
        {
            // The clone is made the same way as in PreProcessRequest, but no change is taken out
            // of the payments.
            var json = JsonConvert.SerializeObject(req, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
            var reqClone = JsonConvert.DeserializeObject<InvoiceFiscalizationRequest>(json, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
            reqClone.epPrimljenoSredstava = null;

            // A fixed format with "." as the decimal separator makes parsing independent of the
            // current culture.
            System.Globalization.NumberFormatInfo provider = new System.Globalization.NumberFormatInfo();
            provider.NumberGroupSeparator = "";
            provider.NumberDecimalSeparator = ".";

            foreach (var item in reqClone.items)
            {
                item.discountAmount = item.epTotalDiscount;
                decimal res;
                // epDiscountName becomes the discount only when it parses as a number. For
                // example, "10.5" gives 10.5, while a text label gives null.
                if (!String.IsNullOrEmpty(item.epDiscountName) && Decimal.TryParse(item.epDiscountName, System.Globalization.NumberStyles.Number, provider, out res))
                {
                    item.discount = res;
                }
                else
                {
                    item.discount = null;
                }
                item.epDiscountName = null;
                item.epDiscountPrice = null;
                item.epTotalDiscount = null;
            }
            // The last-advance-invoice fields are also cleared on the copy only.
            reqClone.epLastAdvanceInvoice = null;
            reqClone.epLastAdvanceInvoiceDT = null;
            return reqClone;
        }
    }

}
