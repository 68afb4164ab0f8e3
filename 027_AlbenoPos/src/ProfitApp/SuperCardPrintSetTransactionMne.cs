/*
 * Builds the text lines of a loyalty-card points slip from a card info response, a set-transaction
 * response and an optional draft loyalty payment, and returns them as a StringCollection or null.
 * Print is the only entry point. It first rejects a missing or not-OK card response, then adds, in
 * this order: a header, a current-period block, a previous-period block, the remaining balance and
 * expiry, the receipt number and an optional partner benefit. Nearly every line sits in its own
 * try/catch that logs the failure and skips that line, so a missing nested value drops one line
 * rather than the whole slip. The injected IFormatLiner centres text and lays out label/value
 * pairs, while papertWidth sets the length of separator lines and chooses between one-line and
 * two-line layouts.
 */
using System;
using System.Collections.Specialized;

using Albeno.Pos;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;


namespace Albeno.Pos.ProfitApp
{
	/// <summary>
	/// Print only reads the fields set by the internal constructor and changes none of them.
	/// </summary>
	public class SuperCardPrintSetTransactionMne : IStringCollectionFormatPrint
	{
		/// <summary>
		/// Character count for the '=', '-' and '*' separator lines; the value 45 also selects the
		/// one-line label/value layout in the savings and previous-period lines.
		/// </summary>
		private readonly int papertWidth;
		private readonly ILoyaltyCardInfoResponse cardResponce;
		private readonly Host host;
		private readonly string cardNumber;
		private readonly DraftLoyaltyPayment loyaltySuperCardPayment;
		private readonly LoyaltyCardSetTransactionResponse cardSetTransactionResponce;
		/// <summary>
		/// When true, the point-count lines are replaced by centred notices.
		/// </summary>
		private readonly bool offLineResponse;
		/// <summary>
		/// Supplies Center and FormatLine; every text row except the separator lines passes through
		/// it.
		/// </summary>
		private readonly IFormatLiner formatLiner;

		internal SuperCardPrintSetTransactionMne(int papertWidth, ILoyaltyCardInfoResponse cardResponce, Host host, string cardNumber, DraftLoyaltyPayment loyaltySuperCardPayment, LoyaltyCardSetTransactionResponse cardSetTransactionResponce, bool offLineResponse, IFormatLiner formatLiner)
		{
			this.papertWidth = papertWidth;

			this.cardResponce = cardResponce;
			this.host = host;
			this.cardNumber = cardNumber;

			this.loyaltySuperCardPayment = loyaltySuperCardPayment;
			this.cardSetTransactionResponce = cardSetTransactionResponce;
			this.offLineResponse = offLineResponse;
			this.formatLiner = formatLiner;
		}

		public StringCollection Print()
		{
			// Lines are appended in print order, and the caller receives this collection only when
			// the outer try completes.
			StringCollection stringCollection = new StringCollection();
			// A null or not-OK card info response yields null, not an empty collection, so callers
			// must handle null.
			if (this.cardResponce == null || (this.cardResponce != null && !this.cardResponce.IsOK))
			{
				OnLogger.OnInfoLog("PrintSetTransactionSuperCard_none. slip will not be printed");
				return null;
			}
			// Step markers such as "1#2#3#" are appended before each line; the outer catch logs
			// them as countSlipRows to show the last step reached before a failure.
			string str = string.Empty;
			try
			{
				#region HEADER    
				// Each line has its own try/catch, so a failing line is logged and left out while
				// the rest of the slip continues.
				try
				{
					str += "1#";
					stringCollection.Add(formatLiner.Center(string.Format("{0}", "VELSAREN - STANJE BODOVA")));

				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on Header");
				}

				try
				{

					str += "2#";
					// A null or empty card number still prints a bracketed placeholder, so the
					// header keeps its shape.
					if (!string.IsNullOrEmpty(cardNumber))
						stringCollection.Add(formatLiner.Center(string.Format("[{0}]", cardNumber.GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight))));
					else
					{
						OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error card number empty");
						stringCollection.Add(formatLiner.Center(string.Format("[{0}]", "****")));
					}
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on masked card number");
				}

				try
				{

					str += "3#";
					// new string throws ArgumentOutOfRangeException for a negative count; the
					// catch then drops only this separator.
					stringCollection.Add(new string('=', papertWidth));

				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on = (1)");
				}
				#endregion

				#region HEADER - sekcije

				try
				{
					str += "5#";
					stringCollection.Add(formatLiner.Center(string.Format("{0}", "TEKUĆI OBRAČUNSKI PERIOD")));
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on TEKUĆI OBRAČUNSKI PERIOD");
				}




				try
				{
					str += "6#";
					stringCollection.Add(new string('-', papertWidth));
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on - (1)");
				}


				try
				{
					// These null checks only log; they do not stop the loop below from running.
					if (this.cardSetTransactionResponce == null)
						OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce is NULL");
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce is NULL");
				}

				try
				{
					if (this.cardSetTransactionResponce != null && this.cardSetTransactionResponce.TransactionItems == null)
						OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce.TransactionItems is NULL");
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce.TransactionItems is NULL");
				}





				// These totals start at zero and keep whatever the loop reached if it throws, for
				// example zero when the set-transaction response or its item list is null.
				decimal amountPaymentRedemption = 0;
				decimal acceptedPoints = 0;
				decimal acceptedVoucherPoints = 0;
				decimal paymentVoucherRedemption = 0;

				try
				{
					// Each item adds its points to the voucher total or the purchase total
					// according to its type id. For code "998" the amount is assigned, not added,
					// so two such items of 3.00 and 5.00 leave 5.00. Voucher-transaction and
					// redemption items add their amounts, for example 2.50 + 1.00 = 3.50.
					foreach (var item in this.cardSetTransactionResponce.TransactionItems)
					{
						if (item.transactionItemTypeId == (int)IxdaTia.TelmeTec.TRANSACTION_ITEM_TYPE_ID.VOUCHER)   //voucher bodovi
						{
							acceptedVoucherPoints += item.points;
						}
						else //bodovi za kupovinu
						{
							acceptedPoints += item.points;
						}
						if (item.paymentMethodCode == "998") //iskorišćeni bodovi na računu
							amountPaymentRedemption = item.amount;

						if (item.transactionItemTypeId == (int)IxdaTia.TelmeTec.TRANSACTION_ITEM_TYPE_ID.VOUCHER_TRANSACTION ||
							item.transactionItemTypeId == (int)IxdaTia.TelmeTec.TRANSACTION_ITEM_TYPE_ID.REDEMPTION)
						{
							paymentVoucherRedemption += item.amount;
						}
					}

				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error IxdaTia.TelmeTec.TRANSACTION_ITEM is NULL");
				}

				try
				{
					if (this.cardResponce != null)
					{
						if (this.cardResponce.AccountSummary == null)
							OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error this.cardResponce.AccountSummary is NULL");

						if (this.cardResponce.AccountSummary != null && this.cardResponce.AccountSummary.points == null)
							OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error this.cardResponce.AccountSummary.points is NULL");

						if (this.cardResponce.AccountSummary != null && this.cardResponce.AccountSummary.analytics == null)
							OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error this.cardResponce.AccountSummary.analytics is NULL");

						if (this.cardResponce.AccountSummary != null && this.cardResponce.AccountSummary.balance == null)
							OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error this.cardResponce.AccountSummary.balance is NULL");
					}
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error check is NULL (100)");
				}
				// Each value below is read in its own try and keeps 0 if any link in its chain is
				// null.
				decimal currentPopints = 0;
				try
				{
					currentPopints = this.cardResponce.AccountSummary.points.currentPoints;
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error this.cardResponce.AccountSummary.points.currentPoints is NULL");
				}

				// Collected points come from the set-transaction response, whereas current points
				// come from the card info response.
				decimal collectedPoints = 0;
				try
				{
					collectedPoints = this.cardSetTransactionResponce.AccountSummary.points.collectedPoints;
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce.AccountSummary.points.collectedPoints is NULL");
				}

				decimal totalSavings = 0;
				try
				{
					// Sum of the three analytics savings figures; a missing analytics object
					// leaves the total at 0.
					totalSavings = this.cardResponce.AccountSummary.analytics.loyaltyPriceSavings +
										this.cardResponce.AccountSummary.analytics.offerSavings +
										this.cardResponce.AccountSummary.analytics.otherSavings;
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error this.cardResponce.AccountSummary.analytics.loyaltyPriceSavings/offerSavings/otherSavings");
				}

				decimal balance = 0;
				try
				{
					balance = this.cardResponce.AccountSummary.balance.amount;
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardResponce.AccountSummary.balance.amount");
				}



				try
				{
					str += "7#";
					// Online, points for this receipt are collected minus current points: 1500
					// collected and 1200 current prints 300, formatted N0 with no decimals.
					// Offline, a centred notice is printed instead.
					stringCollection.Add(this.offLineResponse ?
					formatLiner.Center("* SERVIS TRENUTNO NEDOSTUPAN *") :
					formatLiner.FormatLine("Bodovi po računu:", (collectedPoints - currentPopints).ToString("N0", Formats.Digits.Local)));
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error Bodovi po računu");
				}

				try
				{
					str += "8#";
					// When offline, two centred notice lines take the place of the single total
					// line.
					stringCollection.Add(this.offLineResponse ?
					formatLiner.Center("BODOVI BIĆE NAKNADNO UPISANI") :
					formatLiner.FormatLine("UKUPNO SAKUPLJENI BODOVI:", collectedPoints.ToString("N0", Formats.Digits.Local)));

					if (this.offLineResponse)
						stringCollection.Add(formatLiner.Center("NA VAŠU KARTICU"));
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error KUPNO SAKUPLJENI BODOVI:");
				}

				try
				{
					str += "9#";
					// If the card response lacks points, the threshold line is skipped.
					stringCollection.Add(formatLiner.FormatLine("Prag za nagrađivanje:", this.cardResponce.AccountSummary.points.threshold.ToString("N0", Formats.Digits.Local)));
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error Prag za nagrađivanje:");
				}




				// Width 45 uses a longer label, and any other width uses the short one. The value
				// adds voucher and redemption amounts to the analytics savings, so 10.00 + 3.50
				// prints 13.50 in N2.
				if (papertWidth == 45)
				{
					try
					{
						str += "10#";
						stringCollection.Add(formatLiner.FormatLine("Dodatne ostvarene uštede za period:", (totalSavings + paymentVoucherRedemption).ToString("N2", Formats.Digits.LocalFull)));
					}
					catch
					{
						OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on Dodatne ostvarene uštede za period");
					}
				}
				else
				{
					try
					{
						str += "10#";
						stringCollection.Add(formatLiner.FormatLine("Dodatne uštede:", (totalSavings + paymentVoucherRedemption).ToString("N2", Formats.Digits.LocalFull)));
					}
					catch
					{
						OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on Dodatne uštede");
					}
				}


				try
				{
					if (this.cardResponce != null && this.cardResponce.AccountPeriod != null)
					{
						
						var validFrom = this.cardResponce.AccountPeriod.validFrom;
					}
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardResponce.AccountPeriod.validFrom null exception");
				}

				try
				{
					if (this.cardResponce != null && this.cardResponce.AccountPeriod != null)
					{
						var validTo = this.cardResponce.AccountPeriod.validTo;
					}
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardResponce.AccountPeriod.validTo null exception");
				}

				string datumOd = string.Empty;
				string datumDo = string.Empty;

				// cardResponce is known to be non-null here because of the early return; only
				// AccountPeriod needs checking.
				if (this.cardResponce.AccountPeriod != null)
				{
					try
					{
						// Dates use ToShortDateString, so their format follows the current
						// culture.
						datumOd = formatLiner.FormatLine("Datum početka: ", this.cardResponce.AccountPeriod.validFrom.ToShortDateString());
					}
					catch
					{
						OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error Datum početka");
					}

					try
					{
						datumDo = formatLiner.FormatLine("Datum završetka: ", this.cardResponce.AccountPeriod.validTo.ToShortDateString());
					}
					catch
					{
						OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error Datum završetka");
					}
				}

				str += "11#";
				// A date line is added only when it was built; an absent period or a failed format
				// leaves it out.
				if (datumOd != string.Empty) stringCollection.Add(datumOd);

				str += "12#";
				if (datumDo != string.Empty) stringCollection.Add(datumDo);




				try
				{
					str += "13#";
					// Closes the current-period block.
					stringCollection.Add(new string('*', papertWidth));
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on asterisk");
				}

				#endregion

				try
				{
					str += "14#";
					stringCollection.Add(formatLiner.Center(string.Format("{0}", "PRETHODNI OBRAČUNSKI PERIOD")));
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on PRETHODNI OBRAČUNSKI PERIOD");
				}

				try
				{
					str += "15#";
					stringCollection.Add(formatLiner.Center(string.Format("{0}", "BODOVI ZA KORIŠĆENJE")));
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on BODOVI ZA KORIŠĆENJE");
				}

				try
				{
					str += "16#";
					stringCollection.Add(new string('-', papertWidth));
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on - (2)");
				}



				
				// Printed only when the draft payment reports a pre-redemption amount above zero,
				// followed by the currency short name from the host's unit.
				try
				{
					if (loyaltySuperCardPayment != null &&
						loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo != null &&
						loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo.ReceiptAmountBeforeRedemption > 0)
					{
						// Width 45 fits the label and amount on one line; otherwise the label gets
						// its own line and the amount follows on a second line with an empty
						// label.
						if (papertWidth == 45)
						{
							str += "16.1#";
							stringCollection.Add(formatLiner.FormatLine($"Iznos računa prije umanjenja:",
								$"{loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo.ReceiptAmountBeforeRedemption.ToString("N2", Formats.Digits.LocalFull)} {host.User.Point.Sector.Unit.CurrencyDisplayShortName}"));
						}
						else
						{
							str += "16.1#";
							stringCollection.Add(formatLiner.FormatLine(
								$"Iznos računa prije umanjenja:", ""));
							str += "16.2#";
							stringCollection.Add(formatLiner.FormatLine(String.Empty,
								$"{loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo.ReceiptAmountBeforeRedemption.ToString("N2", Formats.Digits.LocalFull)} {host.User.Point.Sector.Unit.CurrencyDisplayShortName}"));
						}
					}
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on loyaltySuperCardPayment");
				}

				// Unlike most steps, this block has no try of its own, so an exception here
				// reaches the outer catch and Print returns null.
				if (amountPaymentRedemption > 0)
				{
					if (papertWidth == 45)
					{
						str += "16.1%amountPaymentRedemption%#";
						stringCollection.Add(formatLiner.FormatLine("Iskorišćeni bodovi na računu:",
						$"{amountPaymentRedemption.ToString("N2", Formats.Digits.LocalFull)} {host.User.Point.Sector.Unit.CurrencyDisplayShortName}"));
					}
					else
					{
						str += "16.1%amountPaymentRedemption%#";
						stringCollection.Add(formatLiner.FormatLine("Iskorišćeni bodovi na računu:", ""));
						str += "16.2%amountPaymentRedemption%#";
						stringCollection.Add(formatLiner.FormatLine(String.Empty,
						$"{amountPaymentRedemption.ToString("N2", Formats.Digits.LocalFull)} {host.User.Point.Sector.Unit.CurrencyDisplayShortName}"));
					}
				}

				string saldo = string.Empty;
				string validToDate = string.Empty;

				// The remaining balance and its expiry come from the draft payment when there is
				// one, otherwise from the card response's balance. Each falls back to zero or to a
				// fixed date string when its read throws.
				if (loyaltySuperCardPayment != null)
				{
					try
					{
						saldo = loyaltySuperCardPayment.Balance.ToString("N2", Formats.Digits.LocalFull);
					}
					catch
					{
						OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on saldo/loyaltySuperCardPayment");
						saldo = 0.ToString("N2", Formats.Digits.LocalFull);
					}

					try
					{
						validToDate = loyaltySuperCardPayment.ValidToDate;
					}
					catch
					{
						OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on loyaltySuperCardPayment.ValidToDate");
						validToDate = "01.01.1900";
					}
				}
				else
				{
					try
					{
						// balance is already 0 if the card response lacked it.
						saldo = balance.ToString("N2", Formats.Digits.LocalFull);
					}
					catch
					{
						saldo = 0.ToString("N2", Formats.Digits.LocalFull);
						OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on saldo/else/loyaltySuperCardPayment");
					}

					try
					{
						validToDate = this.cardResponce.AccountSummary.balance.validTo.ToShortDateString();
					}
					catch
					{
						OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on cardResponce.AccountSummary.balance.validTo/else/loyaltySuperCardPayment");
						validToDate = "01.01.1900";
					}
				}


				str += "17#";
				// The balance, expiry and receipt lines sit outside any inner try, so a failure in
				// the host lookups ends the whole slip with null.
				stringCollection.Add(formatLiner.FormatLine("Preostali bodovi:",
					string.Format("{0} {1}",
					saldo,
					host.User.Point.Sector.Unit.CurrencyDisplayShortName)));

				str += "18#";
				stringCollection.Add(formatLiner.FormatLine("Iskoristiti do:", validToDate));




				str += "19#";
				// The receipt reference is the sector id, the POS number and one less than the
				// host's receipt counter, joined by dashes: sector 12, POS 3 and counter 458 print
				// 12-3-457.
				stringCollection.Add(formatLiner.FormatLine("Rn:", string.Format("{0}-{1}-{2}", host.User.Point.Sector.Id.ToString("N0", Formats.Digits.Local), host.PosNumber.ToString("N0", Formats.Digits.Local), (host.User.Point.Receipt - 1).ToString("N0", Formats.Digits.Local))));


				

				string klubPartneraBenefit = string.Empty;

				try
				{
					// The partner benefit is formatted N0 here, so fractional amounts are rounded
					// to whole numbers.
					if (loyaltySuperCardPayment != null)//ne uzimaj LoyaltySuperCardPaymentInfoCashier?.VelsaRenPartnerskiPopust vec AmountBonusPaymentRedeemed zbog STAMPANJA
						if (loyaltySuperCardPayment.AmountBonusPaymentRedeemed > 0)
							klubPartneraBenefit = loyaltySuperCardPayment.AmountBonusPaymentRedeemed.ToString("N0", Formats.Digits.LocalFull);
				}
				catch
				{
					OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on klubPartneraBenefit");
					klubPartneraBenefit = string.Empty;
				}

				// Both partner lines print only when a positive benefit was formatted.
				if (klubPartneraBenefit != string.Empty)
				{
					str += "19.1!klubPartneraBenefit!#";
					stringCollection.Add(formatLiner.FormatLine($"#Klub partnera#", string.Empty));

					str += "19.2!klubPartneraBenefit!#";
					stringCollection.Add(formatLiner.FormatLine($"ušteda po računu od:", klubPartneraBenefit));
				}

				// The closing asterisk line is always added before returning.
				stringCollection.Add(new string('*', papertWidth));
				return stringCollection;
			}
			catch (Exception ex)
			{
				// On any unhandled exception the step markers and the message are logged, and null
				// is returned, discarding the lines built so far.
				OnLogger.OnInfoLog("countSlipRows: " + str);
				OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error_general: " + ex.Message);
				return null;
			}
		}
	}
}
