/*
 * Renders a fiscalization request and its response as a plain-text receipt journal, choosing one
 * of three layouts by an exact match on the language code. sr-Cyrl-RS and sr-Cyrl-BA produce
 * 32-column lines, en-US produces 40-character rules with wider header lines, and any other code
 * yields an empty string. Each layout follows the same order: the seller block from the response,
 * the request details (cashier, buyer, invoice number and time, reference document), a banner for
 * the transaction and invoice type, the item lines, totals and payments, the tax lines, and the
 * signing data from the response. The three optional advance amounts take effect only when all
 * three are supplied. All text goes into one StringBuilder, and an exception at any step makes the
 * method return null rather than a partial journal.
 */
using Albeno.Fiscal.Common;
using Albeno.QR;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Albeno.Fiscal.Srb
{
    public partial class AlbenoFiscalHelperSrb
    {
	     /// <summary>
	     /// Returns the finished journal text, an empty string for an unmatched language, or null
	     /// if any step throws. The two Serbian layouts size every field with composite-format
	     /// alignment, so that label width plus value width adds up to 32 characters. Text that
	     /// does not fit is split onto follow-on lines by fixed length thresholds. Nothing here
	     /// reads or changes shared state, so each call depends only on its arguments.
	     /// </summary>
	     private static string CreateJournal32(InvoiceFiscalizationRequest req,
                                               InvoiceFiscalizationResponse resp,
                                               string language,
                                               decimal? payedInAdvance = null,
                                               decimal? vatInAdvance = null,
                                               decimal? tobePayed = null)
        {
            // One try block covers all three layouts. A null response field, an item with no
            // labels, a negative pad count or a failed cast all end up in the catch below and
            // produce the null result.
            try
            {
                StringBuilder stringBuilder = new StringBuilder();
                // The comparison is an ordinal, case-sensitive string equality, so a code such as
                // "sr-cyrl-rs" falls through to the later checks.
                if (language == "sr-Cyrl-RS")
                {
                    // A new NumberFormatInfo starts from culture-independent defaults, and only
                    // the two separators are changed. The n2 specifier then prints 1234.5 as
                    // "1.234,50" and -1234.5 as "-1.234,50", whatever culture the process runs
                    // under.
                    NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
                    numberFormatInfo.NumberGroupSeparator = ".";
                    numberFormatInfo.NumberDecimalSeparator = ",";

                    // Only Normal and Advance invoices get the fiscal header. Copy, ProForma,
                    // Training and any other type get the not-fiscal banner, and the closing
                    // banner at the end of the layout makes the same choice.
                    if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal ||
                        req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance)
                    {
                        stringBuilder.AppendLine("======== ФИСКАЛНИ РАЧУН ========");
                    }
                    else
                    {
                        stringBuilder.AppendLine("==== ОВО НИЈЕ ФИСКАЛНИ РАЧУН ===");
                    }

                    // The TIN is centred by prefixing (32 - length) / 2 spaces and then
                    // left-aligning in 32. A 9-character TIN gets 11 spaces, reaches 20 characters
                    // and is padded on the right to 32, so an odd leftover space goes to the
                    // right. This field has no split branch: at 34 characters or more the pad
                    // count turns negative, the string constructor throws, and the method returns
                    // null.
                    stringBuilder.AppendLine(string.Format("{0,-32}", new string(' ', (32 - resp.tin.Length) / 2) + resp.tin));

                    // A name of up to 32 characters is centred the same way as the TIN. A longer
                    // name is cut after 32 characters, and the rest goes left-aligned on one more
                    // line. Alignment pads but never truncates, so a remainder over 32 characters
                    // prints as a line wider than 32.
                    if (resp.businessName.Length <= 32)
                    {
                        stringBuilder.AppendLine(string.Format("{0,-32}", new string(' ', (32 - resp.businessName.Length) / 2) + resp.businessName));
                    }
                    else
                    {
                        stringBuilder.AppendLine(string.Format("{0,-32}", resp.businessName.Substring(0, 32)));
                        stringBuilder.AppendLine(string.Format("{0,-32}", resp.businessName.Substring(32, resp.businessName.Length - 32)));
                    }

                    // The location name, address and district follow the same centre-or-split rule
                    // as the business name. A null value in any of them throws on Length and ends
                    // in the null result.
                    if (resp.locationName.Length <= 32)
                    {
                        stringBuilder.AppendLine(string.Format("{0,-32}", new string(' ', (32 - resp.locationName.Length) / 2) + resp.locationName));
                    }
                    else
                    {
                        stringBuilder.AppendLine(string.Format("{0,-32}", resp.locationName.Substring(0, 32)));
                        stringBuilder.AppendLine(string.Format("{0,-32}", resp.locationName.Substring(32, resp.locationName.Length - 32)));
                    }

                    if (resp.address.Length <= 32)
                    {
                        stringBuilder.AppendLine(string.Format("{0,-32}", new string(' ', (32 - resp.address.Length) / 2) + resp.address));
                    }
                    else
                    {
                        stringBuilder.AppendLine(string.Format("{0,-32}", resp.address.Substring(0, 32)));
                        stringBuilder.AppendLine(string.Format("{0,-32}", resp.address.Substring(32, resp.address.Length - 32)));
                    }

                    if (resp.district.Length <= 32)
                    {
                        stringBuilder.AppendLine(string.Format("{0,-32}", new string(' ', (32 - resp.district.Length) / 2) + resp.district));
                    }
                    else
                    {
                        stringBuilder.AppendLine(string.Format("{0,-32}", resp.district.Substring(0, 32)));
                        stringBuilder.AppendLine(string.Format("{0,-32}", resp.district.Substring(32, resp.district.Length - 32)));
                    }

                    // The cashier line has three shapes after the 6-character label. Up to 26
                    // characters fit beside the label, right-aligned. From 27 to 32 characters the
                    // label stands alone and the value takes a full right-aligned line. Beyond 32,
                    // the first 26 characters sit beside the label and the rest continues
                    // left-aligned below.
                    if (req.cashier == null || req.cashier.Length <= 26)
                    {
                        // A null cashier passes the null check and formats as an empty value, so
                        // the line shows the label followed by 26 spaces.
                        stringBuilder.AppendLine(string.Format("{0,-6}{1,26}", "Касир:", req.cashier));
                    }
                    else
                    {
                        if (req.cashier.Length <= 32)
                        {
                            stringBuilder.AppendLine(string.Format("{0,-6}", "Касир:"));
                            // For example, a 30-character name is preceded by 2 spaces of padding
                            // so that it ends at column 32.
                            stringBuilder.AppendLine(string.Format("{0,32}", req.cashier));
                        }
                        else
                        {
                            stringBuilder.AppendLine(string.Format("{0,-6}{1,26}", "Касир:", req.cashier.Substring(0, 26)));
                            stringBuilder.AppendLine(string.Format("{0,-32}", req.cashier.Substring(26, req.cashier.Length - 26)));
                        }
                    }

                    // The buyer ID gets no length check. An ID longer than 23 characters is not
                    // cut, so it pushes the line past 32 columns.
                    if (req.buyerId != null)
                    {
                        stringBuilder.AppendLine(string.Format("{0,-9}{1,23}", "ИД купца:", req.buyerId));
                    }

                    // The optional buyer field is placed in four tiers, using 13 columns beside
                    // the 19-character label and full 32-column lines below it. For example, a
                    // 50-character value prints characters 0–12 beside the label, characters 13–44
                    // on a second line, and characters 45–49 right-aligned on a third line.
                    if (req.buyerCostCenterId != null)
                    {
                        if (req.buyerCostCenterId.Length <= 13)
                        {
                            stringBuilder.AppendLine(string.Format("{0,-19}{1,13}", "Опционо поље купца:", req.buyerCostCenterId));
                        }
                        else
                        {
                            if (req.buyerCostCenterId.Length <= 32)
                            {
                                stringBuilder.AppendLine(string.Format("{0,-19}", "Опционо поље купца:"));
                                // Substring(0, Length) is the whole value, so this line is the
                                // full value right-aligned in 32.
                                stringBuilder.AppendLine(string.Format("{0,32}", req.buyerCostCenterId.Substring(0, req.buyerCostCenterId.Length)));
                            }
                            else
                            {
                                if (req.buyerCostCenterId.Length <= 45)
                                {
                                    stringBuilder.AppendLine(string.Format("{0,-19}{1,13}", "Опционо поље купца:", req.buyerCostCenterId.Substring(0, 13)));
                                    // For 33 to 45 characters, the part after the first 13 is at
                                    // most 32 characters long, so one right-aligned line always
                                    // holds it.
                                    stringBuilder.AppendLine(string.Format("{0,32}", req.buyerCostCenterId.Substring(13, req.buyerCostCenterId.Length - 13)));
                                }
                                else
                                {
                                    stringBuilder.AppendLine(string.Format("{0,-19}{1,13}", "Опционо поље купца:", req.buyerCostCenterId.Substring(0, 13)));
                                    // Substring(13, 32) takes exactly positions 13 through 44,
                                    // which is why the next line starts at index 45.
                                    stringBuilder.AppendLine(string.Format("{0,32}", req.buyerCostCenterId.Substring(13, 32)));
                                    stringBuilder.AppendLine(string.Format("{0,32}", req.buyerCostCenterId.Substring(45, req.buyerCostCenterId.Length - 45)));
                                }
                            }
                        }
                    }


                    // The ESIR number follows the same three-shape pattern as the cashier, with 22
                    // columns beside the 10-character label. Unlike the cashier, the overflow
                    // after the first 22 characters is right-aligned.
                    if (req.invoiceNumber == null || req.invoiceNumber.Length <= 22)
                    {
                        stringBuilder.AppendLine(string.Format("{0,-10}{1,22}", "ЕСИР број:", req.invoiceNumber));
                    }
                    else
                    {
                        if (req.invoiceNumber.Length <= 32)
                        {
                            stringBuilder.AppendLine(string.Format("{0,-10}", "ЕСИР број:"));
                            stringBuilder.AppendLine(string.Format("{0,32}", req.invoiceNumber));
                        }
                        else
                        {
                            stringBuilder.AppendLine(string.Format("{0,-10}{1,22}", "ЕСИР број:", req.invoiceNumber.Substring(0, 22)));
                            stringBuilder.AppendLine(string.Format("{0,32}", req.invoiceNumber.Substring(22, req.invoiceNumber.Length - 22)));
                        }
                    }

                    // The dd.MM.yyyy HH:mm:ss pattern is 19 characters long. Right-aligned in 21
                    // after the 11-character label, it fills 32 columns. When the value is null
                    // the line is omitted entirely.
                    if (req.dateAndTimeOfIssue != null)
                    {
                        stringBuilder.AppendLine(string.Format("{0,-11}{1,21:dd.MM.yyyy HH:mm:ss}", "ЕСИР време:", req.dateAndTimeOfIssue));
                    }

                    // For refunds, the reference number and time are printed without a null check,
                    // so a missing value leaves a blank right-aligned field. The banner then names
                    // the invoice type. A type outside the five handled ones gets no banner line.
                    if (req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund)
                    {
                        stringBuilder.AppendLine(string.Format("{0,-10}{1,22}", "Реф. број:", req.referentDocumentNumber));

                        // This line uses the same 11 + 21 split as the ESIR time above, which
                        // keeps the dates aligned in one column.
                        stringBuilder.AppendLine(string.Format("{0,-11}{1,21:dd.MM.yyyy HH:mm:ss}", "Реф. време:", req.referentDocumentDT));

                        if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal)
                        {
                            stringBuilder.AppendLine("-------ПРОМЕТ РЕФУНДАЦИЈА-------");
                        }
                        else
                        {
                            if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy)
                            {
                                stringBuilder.AppendLine("-------КОПИЈА РЕФУНДАЦИЈА-------");
                            }
                            else
                            {
                                if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.ProForma)
                                {
                                    stringBuilder.AppendLine("-----ПРЕДРАЧУН РЕФУНДАЦИЈА------");
                                }
                                else
                                {
                                    if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Training)
                                    {
                                        stringBuilder.AppendLine("-------ОБУКА РЕФУНДАЦИЈА--------");
                                    }
                                    else
                                    {
                                        if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance)
                                        {
                                            stringBuilder.AppendLine("-------АВАНС РЕФУНДАЦИЈА--------");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // For sales, Normal, ProForma and Advance print the reference lines only
                        // when they are set. Copy always prints them, and Training prints none. A
                        // transaction type that is neither Refund nor Sale gets no reference lines
                        // and no banner.
                        if (req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Sale)
                        {
                            if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal)
                            {
                                // To ensure it doesn't print N/A when signal RECEIPT
                                if (req.referentDocumentNumber != null)
                                {
                                    stringBuilder.AppendLine(string.Format("{0,-10}{1,22}", "Реф. број:", req.referentDocumentNumber));
                                }

                                // To ensure it doesn't print N/A when signal RECEIPT
                                if (req.referentDocumentDT != null)
                                {
                                    stringBuilder.AppendLine(string.Format("{0,-11}{1,21:dd.MM.yyyy HH:mm:ss}", "Реф. време:", req.referentDocumentDT));
                                }
                                stringBuilder.AppendLine("---------ПРОМЕТ ПРОДАЈА---------");
                            }
                            else
                            {
                                if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy)
                                {
                                    // A copy always prints its reference number and time, without
                                    // the null guards used for the other sale types.
                                    stringBuilder.AppendLine(string.Format("{0,-10}{1,22}", "Реф. број:", req.referentDocumentNumber));
                                    stringBuilder.AppendLine(string.Format("{0,-11}{1,21:dd.MM.yyyy HH:mm:ss}", "Реф. време:", req.referentDocumentDT));
                                    stringBuilder.AppendLine("---------КОПИЈА ПРОДАЈА---------");
                                }
                                else
                                {
                                    if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.ProForma)
                                    {
                                        // To ensure it doesn't print N/A when signal RECEIPT
                                        if (req.referentDocumentNumber != null)
                                        {
                                            stringBuilder.AppendLine(string.Format("{0,-10}{1,22}", "Реф. број:", req.referentDocumentNumber));
                                        }

                                        // To ensure it doesn't print N/A when signal RECEIPT
                                        if (req.referentDocumentDT != null)
                                        {
                                            stringBuilder.AppendLine(string.Format("{0,-11}{1,21:dd.MM.yyyy HH:mm:ss}", "Реф. време:", req.referentDocumentDT));
                                        }
                                        stringBuilder.AppendLine("-------ПРЕДРАЧУН ПРОДАЈА--------");
                                    }
                                    else
                                    {
                                        if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Training)
                                        {
                                            stringBuilder.AppendLine("---------ОБУКА ПРОДАЈА----------");
                                        }
                                        else
                                        {
                                            if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance)
                                            {
                                                // To ensure it doesn't print N/A when signal RECEIPT
                                                if (req.referentDocumentNumber != null)
                                                {
                                                    stringBuilder.AppendLine(string.Format("{0,-10}{1,22}", "Реф. број:", req.referentDocumentNumber));
                                                }

                                                // To ensure it doesn't print N/A when signal RECEIPT
                                                if (req.referentDocumentDT != null)
                                                {
                                                    stringBuilder.AppendLine(string.Format("{0,-11}{1,21:dd.MM.yyyy HH:mm:ss}", "Реф. време:", req.referentDocumentDT));
                                                }
                                                stringBuilder.AppendLine("---------АВАНС ПРОДАЈА----------");

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
					
                    // The column header describes the amount line printed under each item name. It
                    // is not the name line.
                    stringBuilder.AppendLine("Артикли");
                    stringBuilder.AppendLine("================================");
                    stringBuilder.AppendLine("Назив  Цена    Кол.       Укупно");

                    foreach (var item in req.items)
                    {
                        // All labels are joined inside parentheses. For labels ["А", "Ђ"] this
                        // gives " (А,Ђ)", which is 6 characters, so names of up to 26 characters
                        // stay on a single line.
                        string labels = " (" + String.Join(",", item.labels) + ")";

                        // The fit test counts every label, but the one-line form below prints only
                        // the first label. A null name still takes this path and prints just "
                        // (А)". On this path an item with an empty label list throws at labels[0],
                        // and the method returns null.
                        if (item.GetGtinAndName() == null || item.GetGtinAndName().Length <= (32 - labels.Length))
                        {
                            stringBuilder.AppendLine(string.Format("{0,-32}", item.GetGtinAndName() + " (" + item.labels[0] + ")"));
                        }
                        else
                        {
                            // On the wrap path the full joined label text is appended, and the
                            // combined string is cut into 32-character slices.
                            string name = item.GetGtinAndName() + labels;

                            // Each pass takes 32 characters, or the remaining tail when fewer are
                            // left. A 70-character string yields slices at 0–31, 32–63 and 64–69,
                            // and the last one is padded to 32.
                            for (int i2 = 0; i2 <= name.Length; i2 += 32)
                            {
                                if ((i2 + 32) <= name.Length)
                                {
                                    stringBuilder.AppendLine(string.Format("{0,-32}", name.Substring(i2, 32)));
                                }
                                else
                                {
                                    stringBuilder.AppendLine(string.Format("{0,-32}", name.Substring(i2, name.Length - i2)));
                                }
                            }
                        }

                        // The amount line takes 11 + 8 + 13 = 32 columns. For refunds only the
                        // line total is negated, so the unit price and quantity keep their sign.
                        // Quantity has no format specifier, so it prints with its own decimal
                        // digits and the comma separator from the provider. For example, price
                        // 1234.5, quantity 2 and total 2469 give "1.234,50", "2" and "2.469,00".
                        stringBuilder.AppendLine(string.Format(numberFormatInfo, "{0,11:n2}{1,8}{2,13:n2}",
                                                      item.unitPrice,
                                                      item.quantity,
                                                      (req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund) ? (-item.totalAmount) : item.totalAmount));
                    }


                    stringBuilder.AppendLine("--------------------------------");

                    // "{0:-13}" passes "-13" as a format string, which a string argument ignores,
                    // so the label gets no padding. The 13-character label plus the 19-wide amount
                    // still makes 32 columns. The other colon-form labels below rely on the same
                    // matching lengths.
                    stringBuilder.AppendLine(string.Format(numberFormatInfo, "{0:-13}{1,19:n2}", "Укупан износ:", resp.totalAmount));

                    // The advance lines need all three optional amounts. If any one of them is
                    // null, none of the advance lines appear and the change line stays possible.
                    if ((payedInAdvance != null) &&
                        (vatInAdvance != null) &&
                        (tobePayed != null))
                    {
                        stringBuilder.AppendLine(string.Format(numberFormatInfo, "{0:-16}{1,16:n2}",
                                                      "Плаћено авансом:",
                                                      payedInAdvance.Value));
                        // vatInAdvance is passed as the nullable itself. It is non-null inside
                        // this block, so it formats the same way as its Value.
                        stringBuilder.AppendLine(string.Format(numberFormatInfo, "{0:-13}{1,19:n2}",
                                                      "ПДВ на аванс:",
                                                      vatInAdvance));
                    }

                    // Each payment label is the translated payment type plus a colon. A label of
                    // up to 18 characters sits beside the amount in 18 + 14 columns. A longer
                    // label takes its own line, and the amount is right-aligned on the next line.
                    foreach (var item in req.payment)
                    {
                        if (((Extensions.Translate((InvoiceFiscalizationRequest.PaymentTypeEnum)item.paymentType, language) + ":").Length <= 18))
                        {
                            stringBuilder.AppendLine(string.Format(numberFormatInfo, "{0,-18}{1,14:n2}", Extensions.Translate((InvoiceFiscalizationRequest.PaymentTypeEnum)item.paymentType, language) + ":", item.amount));
                        }
                        else
                        {
                            // This line formats only a string, so it needs no number provider. The
                            // amount line below uses the comma-decimal provider again.
                            stringBuilder.AppendLine(string.Format("{0,-32}", Extensions.Translate((InvoiceFiscalizationRequest.PaymentTypeEnum)item.paymentType, language) + ":"));
                            stringBuilder.AppendLine(string.Format(numberFormatInfo, "{0,32:n2}", item.amount));

                        }
                    }

                    // The change is the sum of the payments minus the response total. It is shown
                    // only when that difference is positive, the invoice is not an Advance, and
                    // the advance trio is incomplete. For example, payments of 1000 against a
                    // total of 850 print "150,00".
                    if ((req.invoiceType != InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance) &&
                        (req.payment.Sum(p => p.amount) - resp.totalAmount) > 0)
                    {
                        if (((payedInAdvance == null) || (vatInAdvance == null)) ||
                            (tobePayed == null))
                        {
                            stringBuilder.AppendLine(string.Format(numberFormatInfo, "{0:-9}{1,23:n2}",
                                                  "Повраћај:",
                                                  req.payment.Sum(p => p.amount) - resp.totalAmount));
                        }
                    }

                    // Every type other than Normal and Advance gets a repeated not-fiscal warning.
                    // The warning text is wrapped in control-character sequences, and its visible
                    // part is padded to exactly 32 characters.
                    if ((req.invoiceType != InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal) &&
                        (req.invoiceType != InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance))
                    {
                        stringBuilder.AppendLine("================================");
                        stringBuilder.AppendLine("\x1B!\x10" + "    ОВО НИЈЕ ФИСКАЛНИ РАЧУН     " + "\x1B!\x00");
                    }

                    // The remaining amount is printed after the not-fiscal warning and before the
                    // tax block, so its position differs from the other advance lines.
                    if ((payedInAdvance != null) &&
                        (vatInAdvance != null) &&
                        (tobePayed != null))
                    {
                        stringBuilder.AppendLine(string.Format(numberFormatInfo, "{0:-21}{1,11:n2}",
                                                      "Преостало за плаћање:",
                                                      tobePayed.Value));
                    }

                    stringBuilder.AppendLine("================================");

                    // The tax header labels the columns of the per-rate lines that follow.
                    stringBuilder.AppendLine("Ознака  Име   Стопа        Порез");

                    foreach (var item in resp.taxItems)
                    {
                        // A tax line takes 5 + 7 + 5 + 1 + 14 = 32 columns. A rate of 20 prints as
                        // "20,00" plus the percent sign, which exactly fills the 5-column rate
                        // field. Rates of 100 or more would widen the line.
                        stringBuilder.AppendLine(string.Format(numberFormatInfo, "{0,-5}{1,7}{2,5:n2}%{3,14:n2}",
                                                      item.label,
                                                      item.categoryName,
                                                      item.rate,
                                                      item.amount));

                    }
                    stringBuilder.AppendLine("--------------------------------");

                    // Each tax amount is rounded to two decimals, with midpoint values rounded
                    // away from zero, before the amounts are summed. Amounts of 10.125 and 5.005
                    // become 10.13 + 5.01 = 15.14, while an unrounded sum would print 15.13.
                    stringBuilder.AppendLine(string.Format(numberFormatInfo, "{0:-20}{1,12:n2}", "Укупан износ пореза:", resp.taxItems.Sum(p => Math.Round(p.amount, 2, MidpointRounding.AwayFromZero))));

                    stringBuilder.AppendLine("================================");
                    // This signing time comes from the response, not the request. The unpadded
                    // 10-character label plus 22 columns gives 32.
                    stringBuilder.AppendLine(string.Format("{0:-10}{1,22:dd.MM.yyyy HH:mm:ss}", "ПФР време:", resp.sdcDateTime));
                    stringBuilder.AppendLine(string.Format("{0:-16}", "ПФР број рачуна:"));
                    // The response invoice number takes a line of its own, right-aligned. A value
                    // longer than 32 characters is not cut.
                    stringBuilder.AppendLine(string.Format("{0,32}", resp.invoiceNumber));
                    // The 14-character label plus 18 columns fills the line. The counter prints
                    // exactly as the response holds it.
                    stringBuilder.AppendLine(string.Format("{0:-14}{1,18}", "Бројач рачуна:", resp.invoiceCounter));
                    stringBuilder.AppendLine("================================");

                    // The closing banner repeats the opening choice, so a non-fiscal journal is
                    // marked at both ends.
                    if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal ||
                       req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance)
                    {
                        stringBuilder.AppendLine("==== КРАЈ ФИСКАЛНОГ РАЧУНА =====");
                    }
                    else
                    {
                        stringBuilder.AppendLine("==== ОВО НИЈЕ ФИСКАЛНИ РАЧУН ===");
                    }

                    return stringBuilder.ToString();
                }
                else
                {
                    // The sr-Cyrl-BA layout repeats the Serbian structure with ijekavian labels.
                    // It drops the reference time and adds discount lines under items. It bases
                    // the refund difference on the received-funds amount instead of the payment
                    // sum, and it adds turnover totals per first label.
                    if (language == "sr-Cyrl-BA")
                    {
                        // The separators are the same as in the sr-Cyrl-RS layout, so amounts such
                        // as 1234.5 print as "1.234,50" here too.
                        NumberFormatInfo nfi = new NumberFormatInfo();
                        nfi.NumberGroupSeparator = ".";
                        nfi.NumberDecimalSeparator = ",";

                        if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal ||
                            req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance)
                        { 
                            stringBuilder.AppendLine("======== ФИСКАЛНИ РАЧУН ========");
                        }
                        else
                        {
                            stringBuilder.AppendLine("==== ОВО НИЈЕ ФИСКАЛНИ РАЧУН ===");
                        }

                        stringBuilder.AppendLine(string.Format("{0,-32}", new string(' ', (32 - resp.tin.Length) / 2) + resp.tin));                          //TIN

                        if (resp.businessName.Length <= 32)
                        {
                            stringBuilder.AppendLine(string.Format("{0,-32}", new string(' ', (32 - resp.businessName.Length) / 2) + resp.businessName)); //Business Subject Name
                        }
                        else
                        {
                            stringBuilder.AppendLine(string.Format("{0,-32}", resp.businessName.Substring(0, 32)));
                            stringBuilder.AppendLine(string.Format("{0,-32}", resp.businessName.Substring(32, resp.businessName.Length - 32)));
                        }

                        if (resp.locationName.Length <= 32)
                        {
                            stringBuilder.AppendLine(string.Format("{0,-32}", new string(' ', (32 - resp.locationName.Length) / 2) + resp.locationName));    //Business Location
                        }
                        else
                        {
                            stringBuilder.AppendLine(string.Format("{0,-32}", resp.locationName.Substring(0, 32)));
                            stringBuilder.AppendLine(string.Format("{0,-32}", resp.locationName.Substring(32, resp.locationName.Length - 32)));
                        }

                        if (resp.address.Length <= 32)
                        {
                            stringBuilder.AppendLine(string.Format("{0,-32}", new string(' ', (32 - resp.address.Length) / 2) + resp.address));             //Business Location address
                        }
                        else
                        {
                            stringBuilder.AppendLine(string.Format("{0,-32}", resp.address.Substring(0, 32)));
                            stringBuilder.AppendLine(string.Format("{0,-32}", resp.address.Substring(32, resp.address.Length - 32)));
                        }

                        if (resp.district.Length <= 32)
                        {
                            stringBuilder.AppendLine(string.Format("{0,-32}", new string(' ', (32 - resp.district.Length) / 2) + resp.district));          //Business location district
                        }
                        else
                        {
                            stringBuilder.AppendLine(string.Format("{0,-32}", resp.district.Substring(0, 32)));
                            stringBuilder.AppendLine(string.Format("{0,-32}", resp.district.Substring(32, resp.district.Length - 32)));
                        }

                        // The cashier, buyer, optional field and ESIR number tiers below use the
                        // same thresholds as the sr-Cyrl-RS layout.
                        if (req.cashier == null || req.cashier.Length <= 26)
                        {
                            stringBuilder.AppendLine(string.Format("{0,-6}{1,26}", "Касир:", req.cashier));
                        }
                        else
                        {
                            if (req.cashier.Length <= 32)
                            {
                                stringBuilder.AppendLine(string.Format("{0,-6}", "Касир:"));
                                stringBuilder.AppendLine(string.Format("{0,32}", req.cashier));
                            }
                            else
                            {
                                stringBuilder.AppendLine(string.Format("{0,-6}{1,26}", "Касир:", req.cashier.Substring(0, 26)));
                                stringBuilder.AppendLine(string.Format("{0,-32}", req.cashier.Substring(26, req.cashier.Length - 26)));
                            }
                        }

                        if (req.buyerId != null)
                        {
                            stringBuilder.AppendLine(string.Format("{0,-9}{1,23}", "ИД купца:", req.buyerId));                    // customer id
                        }

                        if (req.buyerCostCenterId != null)
                        {
                            if (req.buyerCostCenterId.Length <= 13)
                            {
                                stringBuilder.AppendLine(string.Format("{0,-19}{1,13}", "Опционо поље купца:", req.buyerCostCenterId));       // customer optional field
                            }
                            else
                            {
                                if (req.buyerCostCenterId.Length <= 32)
                                {
                                    stringBuilder.AppendLine(string.Format("{0,-19}", "Опционо поље купца:"));
                                    stringBuilder.AppendLine(string.Format("{0,32}", req.buyerCostCenterId.Substring(0, req.buyerCostCenterId.Length)));
                                }
                                else
                                {
                                    if (req.buyerCostCenterId.Length <= 45)
                                    {
                                        stringBuilder.AppendLine(string.Format("{0,-19}{1,13}", "Опционо поље купца:", req.buyerCostCenterId.Substring(0, 13)));
                                        stringBuilder.AppendLine(string.Format("{0,32}", req.buyerCostCenterId.Substring(13, req.buyerCostCenterId.Length - 13)));
                                    }
                                    else
                                    {
                                        stringBuilder.AppendLine(string.Format("{0,-19}{1,13}", "Опционо поље купца:", req.buyerCostCenterId.Substring(0, 13)));
                                        stringBuilder.AppendLine(string.Format("{0,32}", req.buyerCostCenterId.Substring(13, 32)));
                                        stringBuilder.AppendLine(string.Format("{0,32}", req.buyerCostCenterId.Substring(45, req.buyerCostCenterId.Length - 45)));
                                    }
                                }
                            }
                        }

                        if (req.invoiceNumber == null || req.invoiceNumber.Length <= 22)
                        {
                            stringBuilder.AppendLine(string.Format("{0,-10}{1,22}", "ЕСИР број:", req.invoiceNumber));                // unique invoice number
                        }
                        else
                        {
                            if (req.invoiceNumber.Length <= 32)
                            {
                                stringBuilder.AppendLine(string.Format("{0,-10}", "ЕСИР број:"));
                                stringBuilder.AppendLine(string.Format("{0,32}", req.invoiceNumber));
                            }
                            else
                            {
                                stringBuilder.AppendLine(string.Format("{0,-10}{1,22}", "ЕСИР број:", req.invoiceNumber.Substring(0, 22)));
                                stringBuilder.AppendLine(string.Format("{0,32}", req.invoiceNumber.Substring(22, req.invoiceNumber.Length - 22)));
                            }
                        }

                        if (req.dateAndTimeOfIssue != null)
                        {
                            // The ijekavian label has 13 characters, so the 19-character timestamp
                            // is right-aligned in exactly 19 columns with no leading space.
                            stringBuilder.AppendLine(string.Format("{0,-13}{1,19:dd.MM.yyyy HH:mm:ss}", "ЕСИР вријеме:", req.dateAndTimeOfIssue));
                        }

                        if (req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund)
                        {
                            // In this layout a refund shows only the reference number, again
                            // without a null check. There is no reference-time line.
                            stringBuilder.AppendLine(string.Format("{0,-10}{1,22}", "Реф. број:", req.referentDocumentNumber));

                            if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal)
                            {
                                stringBuilder.AppendLine("-------ПРОМЕТ РЕФУНДАЦИЈА-------");
                            }
                            else
                            {
                                if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy)
                                {
                                    stringBuilder.AppendLine("-------КОПИЈА РЕФУНДАЦИЈА-------");
                                }
                                else
                                {
                                    if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.ProForma)
                                    {
                                        stringBuilder.AppendLine("-----ПРЕДРАЧУН РЕФУНДАЦИЈА------");
                                    }
                                    else
                                    {
                                        if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Training)
                                        {
                                            stringBuilder.AppendLine("-------ОБУКА РЕФУНДАЦИЈА--------");
                                        }
                                        else
                                        {
                                            if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance)
                                            {
                                                stringBuilder.AppendLine("-------АВАНС РЕФУНДАЦИЈА--------");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Sale banners follow the sr-Cyrl-RS rules, including the null guards
                            // for Normal, ProForma and Advance, but only the reference number is
                            // ever printed.
                            if (req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Sale)
                            {
                                if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal)
                                {
                                    if (req.referentDocumentNumber != null)
                                    {
                                        stringBuilder.AppendLine(string.Format("{0,-10}{1,22}", "Реф. број:", req.referentDocumentNumber));
                                    }

                                    stringBuilder.AppendLine("---------ПРОМЕТ ПРОДАЈА---------");
                                }
                                else
                                {
                                    if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy)
                                    {
                                        stringBuilder.AppendLine(string.Format("{0,-10}{1,22}", "Реф. број:", req.referentDocumentNumber));
                                        stringBuilder.AppendLine("---------КОПИЈА ПРОДАЈА---------");
                                    }
                                    else
                                    {
                                        if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.ProForma)
                                        {
                                            if (req.referentDocumentNumber != null)
                                            {
                                                stringBuilder.AppendLine(string.Format("{0,-10}{1,22}", "Реф. број:", req.referentDocumentNumber));
                                            }

                                            stringBuilder.AppendLine("-------ПРЕДРАЧУН ПРОДАЈА--------");
                                        }
                                        else
                                        {
                                            if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Training)
                                            {
                                                stringBuilder.AppendLine("---------ОБУКА ПРОДАЈА----------");
                                            }
                                            else
                                            {
                                                if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance)
                                                {
                                                    if (req.referentDocumentNumber != null)
                                                    {
                                                        stringBuilder.AppendLine(string.Format("{0,-10}{1,22}", "Реф. број:", req.referentDocumentNumber));
                                                    }

                                                    stringBuilder.AppendLine("---------АВАНС ПРОДАЈА----------");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        stringBuilder.AppendLine("Артикли");
                        stringBuilder.AppendLine("================================");
                        // The header's first two words keep the same 7-character column start as
                        // in the sr-Cyrl-RS header.
                        stringBuilder.AppendLine("Назив  Цијена  Кол.       Укупно");

                        foreach (var item in req.items)
                        {
                            string labels = " (" + String.Join(",", item.labels) + ")";

                            // The one-line fit test and the wrap into 32-character slices work as
                            // in the sr-Cyrl-RS item loop, including the use of the first label
                            // only on the short path.
                            if (item.GetGtinAndName() == null || (item.GetGtinAndName().Length <= (32 - labels.Length)))
                            {
                                stringBuilder.AppendLine(string.Format("{0,-32}", item.GetGtinAndName() + " (" + item.labels[0] + ")"));
                            }
                            else
                            {
                                string name = item.GetGtinAndName() + labels;

                                for (int i = 0; i <= name.Length; i += 32)
                                {
                                    if ((i + 32) <= name.Length)
                                    {
                                        stringBuilder.AppendLine(string.Format("{0,-32}", name.Substring(i, 32)));
                                    }
                                    else
                                    {
                                        stringBuilder.AppendLine(string.Format("{0,-32}", name.Substring(i, name.Length - i)));
                                    }
                                }
                            }

                            stringBuilder.AppendLine(string.Format(nfi, "{0,11:n2}{1,8}{2,13:n2}",
                                                          item.unitPrice,
                                                          item.quantity,
                                                          (req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund) ? (-item.totalAmount) : item.totalAmount));

                            // A discount block follows the item only when the discount name is
                            // non-empty and both the discount price and the total discount are
                            // non-zero. A null in either amount counts as zero.
                            if (!String.IsNullOrEmpty(item.epDiscountName) && (item.epDiscountPrice ?? 0) != 0 && (item.epTotalDiscount ?? 0) != 0)
                            {
                                // The discount name is printed whole when it has up to 32
                                // characters, and in 32-character slices otherwise.
                                if (item.epDiscountName.Length <= 32)
                                {
                                    stringBuilder.AppendLine(string.Format("{0,-32}", item.epDiscountName));
                                }
                                else
                                {
                                    for (int i = 0; i <= item.epDiscountName.Length; i += 32)
                                    {
                                        if ((i + 32) <= item.epDiscountName.Length)
                                        {
                                            stringBuilder.AppendLine(string.Format("{0,-32}", item.epDiscountName.Substring(i, 32)));
                                        }
                                        else
                                        {
                                            stringBuilder.AppendLine(string.Format("{0,-32}", item.epDiscountName.Substring(i, item.epDiscountName.Length - i)));
                                        }
                                    }
                                }


                                // A quantity with a fractional part prints with three decimals, so
                                // 1.5 becomes "1,500". A whole quantity takes the integer branch.
                                // A null quantity throws in the cast, and the method returns null.
                                if (item.quantity != (int)item.quantity)
                                    stringBuilder.AppendLine(string.Format(nfi, "{0,11:n2}{1,8:n3}{2,13:n2}",
                                                                  item.epDiscountPrice,
                                                                  item.quantity,
                                                                  (req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund) ? (-item.epTotalDiscount) : item.epTotalDiscount));
                                else
                                {
                                    // The cast to int drops the decimal's scale, so a quantity
                                    // stored as 2.00 prints as plain "2".
                                    stringBuilder.AppendLine(string.Format(nfi, "{0,11:n2}{1,8}{2,13:n2}",
                                                      item.epDiscountPrice,
                                                      (int) item.quantity.Value,
                                                      (req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund) ? (-item.epTotalDiscount) : item.epTotalDiscount));
                                }

                            }                            
                        }

                        stringBuilder.AppendLine("--------------------------------");

                        // The total line uses the same unpadded 13-character label plus 19 columns
                        // as in the sr-Cyrl-RS layout.
                        stringBuilder.AppendLine(string.Format(nfi, "{0:-13}{1,19:n2}", "Укупан износ:", resp.totalAmount));

                        if ((payedInAdvance != null) &&
                            (vatInAdvance != null) &&
                            (tobePayed != null))
                        {
                            stringBuilder.AppendLine(string.Format(nfi, "{0:-16}{1,16:n2}",
                                                          "Плаћено авансом:",
                                                          payedInAdvance.Value));
                            stringBuilder.AppendLine(string.Format(nfi, "{0:-13}{1,19:n2}",
                                                          "ПДВ на аванс:",
                                                          vatInAdvance));
                        }

                        // Payment labels follow the same 18-character threshold as the sr-Cyrl-RS
                        // layout.
                        foreach (var item in req.payment)
                        {
                            if (((Extensions.Translate((InvoiceFiscalizationRequest.PaymentTypeEnum)item.paymentType, language) + ":").Length <= 18))
                            {
                                stringBuilder.AppendLine(string.Format(nfi, "{0,-18}{1,14:n2}", Extensions.Translate((InvoiceFiscalizationRequest.PaymentTypeEnum)item.paymentType, language) + ":", item.amount));
                            }
                            else
                            {
                                stringBuilder.AppendLine(string.Format("{0,-32}", Extensions.Translate((InvoiceFiscalizationRequest.PaymentTypeEnum)item.paymentType, language) + ":"));
                                stringBuilder.AppendLine(string.Format(nfi, "{0,32:n2}", item.amount));
                            }
                        }

                        // The received funds are printed unconditionally with a 19-character label
                        // and 13 columns. They come from the request field, not from the payment
                        // list.
                        stringBuilder.AppendLine(string.Format(nfi, "{0:-19}{1,13:n2}",
                                                      "Примљено средстава:",
                                                      req.epPrimljenoSredstava));

                        // The difference is received funds minus the response total, printed only
                        // when positive, the invoice is not an Advance, and the advance trio is
                        // incomplete. For example, 2000 received against 1750 prints "250,00".
                        if ((req.invoiceType != InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance) &&
                            (req.epPrimljenoSredstava - resp.totalAmount) > 0)
                        {
                            if (((payedInAdvance == null) || (vatInAdvance == null)) ||
                                (tobePayed == null))
                            {
                                stringBuilder.AppendLine(string.Format(nfi, "{0:-18}{1,14:n2}",
                                                      "Разлика за поврат:",
                                                      (req.epPrimljenoSredstava - resp.totalAmount)));
                            }
                        }

                        // The not-fiscal warning and the remaining amount use the same rules and
                        // order as in the sr-Cyrl-RS layout.
                        if ((req.invoiceType != InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal) &&
                            (req.invoiceType != InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance))
                        {
                            stringBuilder.AppendLine("================================");
                            stringBuilder.AppendLine("\x1B!\x10" + "    ОВО НИЈЕ ФИСКАЛНИ РАЧУН     " + "\x1B!\x00");
                        }

                        if ((payedInAdvance != null) &&
                            (vatInAdvance != null) &&
                            (tobePayed != null))
                        {
                            stringBuilder.AppendLine(string.Format(nfi, "{0:-21}{1,11:n2}",
                                                          "Преостало за плаћање:",
                                                          tobePayed.Value));
                        }

                        stringBuilder.AppendLine("================================");

                        // The header words differ from the sr-Cyrl-RS header, but the tax lines
                        // keep the same 5 + 7 + 5 + 1 + 14 layout.
                        stringBuilder.AppendLine("Ознака  Назив Стопа        Порез");

                        foreach (var item in resp.taxItems)
                        {
                            stringBuilder.AppendLine(string.Format(nfi, "{0,-5}{1,7}{2,5:n2}%{3,14:n2}",
                                                          item.label,
                                                          item.categoryName,
                                                          item.rate,
                                                          item.amount));

                        }
                        stringBuilder.AppendLine("--------------------------------");

                        // The tax total uses the same per-item two-decimal rounding, away from
                        // zero, before summing.
                        stringBuilder.AppendLine(string.Format(nfi, "{0:-20}{1,12:n2}", "Укупан износ пореза:", resp.taxItems.Sum(p => Math.Round(p.amount, 2, MidpointRounding.AwayFromZero))));

                        // Items are grouped by their first label, and each group sums its
                        // totalAmount values. Groups appear in the order their label first occurs.
                        // For items А 100, Ђ 50 and А 20 the result is "(А)" 120,00 followed by
                        // "(Ђ)" 50,00. These sums do not apply the refund sign flip used on item
                        // lines. An item with no labels throws here.
                        List<string> list = req.items.GroupBy(m => m.labels[0], m => m.totalAmount, (key, values) => string.Format(nfi, "{0:-17}{1,15:n2}", "Укупан промет (" + key + ")", values.Sum(z => z.Value))).ToList();

                        // ToList never returns null, so this check only skips the block when there
                        // are no items.
                        if ((list != null) && (list.Count > 0))
                        {
                            foreach (var z in list)
                            {
                                stringBuilder.AppendLine(z);
                            }
                        }

                        stringBuilder.AppendLine("================================");
                        // The 12-character ijekavian label plus 20 columns keeps the timestamp
                        // ending at column 32.
                        stringBuilder.AppendLine(string.Format("{0:-12}{1,20:dd.MM.yyyy HH:mm:ss}", "ПФР вријеме:", resp.sdcDateTime));
                        stringBuilder.AppendLine(string.Format("{0:-16}", "ПФР број рачуна:"));
                        stringBuilder.AppendLine(string.Format("{0,32}", resp.invoiceNumber));
                        stringBuilder.AppendLine(string.Format("{0:-14}{1,18}", "Бројач рачуна:", resp.invoiceCounter));
                        stringBuilder.AppendLine("================================");

                        if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal ||
                            req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance)
                        {
                            stringBuilder.AppendLine("==== КРАЈ ФИСКАЛНОГ РАЧУНА =====");
                        }
                        else
                        {
                            stringBuilder.AppendLine("==== ОВО НИЈЕ ФИСКАЛНИ РАЧУН ===");
                        }

                    
                        return stringBuilder.ToString();
                    }

                    // The en-US layout uses 40-character rules. Numbers are formatted without the
                    // comma-decimal provider, so they follow the current culture. It prints no
                    // buyer, discount, change or advance lines, and its header always reads as
                    // fiscal whatever the invoice type.
                    if (language == "en-US")
                    {
                        stringBuilder.AppendLine("============ FISCAL INVOICE ============");
                        // The label width equals the label's own length, so the label gets no
                        // padding. The value is left-aligned in the remaining width, which brings
                        // each padded header line to 42 characters.
                        stringBuilder.AppendLine(string.Format("{0,4}{1,-38}", "TIN:", resp.tin));
                        stringBuilder.AppendLine(string.Format("{0,8}{1,-34}", "Company:", resp.businessName));
                        stringBuilder.AppendLine(string.Format("{0,6}{1,-36}", "Store:", resp.locationName));
                        stringBuilder.AppendLine(string.Format("{0,8}{1,-34}", "Address:", resp.address));
                        stringBuilder.AppendLine(string.Format("{0,9}{1,-33}", "District:", resp.district));
                        stringBuilder.AppendLine(string.Format("{0,12}{1,-30}", "Cashier TIN:", req.cashier));
                        stringBuilder.AppendLine(string.Format("{0,11}{1,-31}", "POS Number:", req.invoiceNumber));
                        // Replace acts on the whole formatted line and turns every dot into a
                        // slash, so the date prints as dd/MM/yyyy. When the value is null, the
                        // label is followed by blank padding.
                        stringBuilder.AppendLine(string.Format("{0,9}{1,-33:dd.MM.yyyy HH:mm:ss}", "POS Time:", req.dateAndTimeOfIssue).Replace(".", "/"));

                        if (req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund)
                        {
                            // Only the reference number is printed for refunds, and a null value
                            // leaves the field blank.
                            stringBuilder.AppendLine(string.Format("{0,7}{1,-35}", "Ref No:", req.referentDocumentNumber));
                            // Copy uses the same banner text as Normal, in both the refund and the
                            // sale branches.
                            if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal)
                            {
                                stringBuilder.AppendLine("-------------NORMAL REFUND--------------");
                            }
                            else
                            {
                                if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy)
                                {
                                    stringBuilder.AppendLine("-------------NORMAL REFUND--------------");
                                }
                                else
                                {
                                    if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.ProForma)
                                    {
                                        stringBuilder.AppendLine("------------PROFORMA REFUND-------------");
                                    }
                                    else
                                    {
                                        if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Training)
                                        {
                                            stringBuilder.AppendLine("------------TRAINING REFUND-------------");
                                        }
                                        else
                                        {
                                            if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance)
                                            {
                                                stringBuilder.AppendLine("------------ADVANCE REFUND--------------");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (req.transactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Sale)
                            {
                                if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal)
                                {
                                    stringBuilder.AppendLine("--------------NORMAL SALE---------------");
                                }
                                else
                                {
                                    if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy)
                                    {
                                        stringBuilder.AppendLine("--------------NORMAL SALE---------------");
                                    }
                                    else
                                    {
                                        if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.ProForma)
                                        {
                                            stringBuilder.AppendLine("-------------PROFORMA SALE--------------");
                                        }
                                        else
                                        {
                                            if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Training)
                                            {
                                                stringBuilder.AppendLine("-------------TRAINING SALE--------------");
                                            }
                                            else
                                            {
                                                if (req.invoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance)
                                                {
                                                    stringBuilder.AppendLine("-------------ADVANCE SALE---------------");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        stringBuilder.AppendLine("                 Items");
                        stringBuilder.AppendLine("========================================");
                        stringBuilder.AppendLine("Name    Price        Qty.          Total");

                        // Each item takes two lines: the plain name right-aligned in 42 columns
                        // with no labels, then the price, quantity and total left-aligned. No
                        // wrapping is applied, and refund totals are not negated here.
                        foreach (var item in req.items)
                        {
                            stringBuilder.AppendLine(string.Format("{0,42}", item.name));
                            stringBuilder.AppendLine(string.Format("{0,-13:n2}{1,-11}{2,-16:n2}",
                                                         item.unitPrice,
                                                         item.quantity,
                                                         item.totalAmount));
                        }

                        stringBuilder.AppendLine("----------------------------------------");

                        // The total follows its label directly, and the amount is left-aligned
                        // with trailing padding.
                        stringBuilder.AppendLine(string.Format("{0}{1,-27:n2}", "Total Purchase:", resp.totalAmount));

                        foreach (var item in req.payment)
                        {
                            // Payment names come from the enum member names rather than
                            // translations. For a value with no matching member, GetName returns
                            // null and the name field stays blank.
                            stringBuilder.AppendLine(string.Format("{0,10}{1,-22:n2}", Enum.GetName(typeof(InvoiceFiscalizationRequest.PaymentTypeEnum), item.paymentType), item.amount));
                        }

                        stringBuilder.AppendLine("========================================");
                        stringBuilder.AppendLine("Label        Name     Rate           Tax");

                        foreach (var item in resp.taxItems)
                        {
                            // In each tax line the label is right-aligned and the remaining fields
                            // are left-aligned. The percent sign comes after the padded rate, so
                            // trailing spaces sit between the rate and the sign.
                            stringBuilder.AppendLine(string.Format("{0,5}{1,-12}{2,-8:n2}%{3,-14:n2}", item.label, item.categoryName, item.rate, item.amount));
                        }
                        stringBuilder.AppendLine("----------------------------------------");
                        // Unlike the Serbian layouts, this total sums the raw tax amounts without
                        // rounding each one first.
                        stringBuilder.AppendLine(string.Format("{0}{1,-32:n2}", "Total Tax:", resp.taxItems.Sum(p => p.amount)));

                        stringBuilder.AppendLine("========================================");
                        // The signing timestamp gets the same dot-to-slash replacement as the POS
                        // time.
                        stringBuilder.AppendLine(string.Format("{0}{1,-33:dd.MM.yyyy HH:mm:ss}", "SDC Time:", resp.sdcDateTime).Replace(".", "/"));
                        stringBuilder.AppendLine(string.Format("{0}{1,-27}", "SDC Invoice No:", resp.invoiceNumber));
                        stringBuilder.AppendLine(string.Format("{0}{1,-26}", "Invoice Counter:", resp.invoiceCounter));

                        stringBuilder.AppendLine("========================================");
                        stringBuilder.AppendLine("======== END OF FISCAL INVOICE =========");

                        return stringBuilder.ToString();
                    }

                    // This return is reached only when no language matched, and nothing has been
                    // appended by then, so the result is an empty string.
                    return stringBuilder.ToString();
                }

            }
            catch (Exception)
            {
                // The exception detail is discarded, so a null return is the only sign that
                // building the journal failed.
                return null;
            }
        }
    }
}
