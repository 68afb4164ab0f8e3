/*
 * Builds a shorter loyalty-card information slip from the same inputs as
 * SuperCardPrintSetTransactionMne and returns the lines or null. After rejecting a missing or
 * not-OK card response, Print adds a header, logs missing parts of the responses, totals the
 * transaction items and adds offline notices. It then adds a receipt block and a partner-benefit
 * block, each only when it has something to show. It prints no point, savings or period figures,
 * and it logs failures with OnErrorLog, passing the exception. The one-line layout switch here is
 * width 42.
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
	/// Print only reads the fields set by the internal constructor.
	/// </summary>
	public class SuperCardPrintSetTransactionMneAnnual : IStringCollectionFormatPrint
	{
		/// <summary>
		/// Sets the length of separator lines; the value 42 selects the one-line layout in the
		/// receipt block.
		/// </summary>
		private readonly int papertWidth;
		private readonly ILoyaltyCardInfoResponse cardResponce;
		private readonly Host host;
		private readonly string cardNumber;
		private readonly DraftLoyaltyPayment loyaltySuperCardPayment;
		private readonly LoyaltyCardSetTransactionResponse cardSetTransactionResponce;
		private readonly bool offLineResponse;
		private readonly IFormatLiner formatLiner;

		internal SuperCardPrintSetTransactionMneAnnual(int papertWidth, ILoyaltyCardInfoResponse cardResponce, Host host, string cardNumber, DraftLoyaltyPayment loyaltySuperCardPayment, LoyaltyCardSetTransactionResponse cardSetTransactionResponce, bool offLineResponse, IFormatLiner formatLiner)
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
			StringCollection stringCollection = new StringCollection();
			// Returns null rather than an empty collection when the card response is missing or
			// not OK.
			if (this.cardResponce == null || (this.cardResponce != null && !this.cardResponce.IsOK))
			{
				OnLogger.OnInfoLog("PrintSetTransactionSuperCard_none. Slip will not be printed. /cardResponce is null or cardResponce.IsOK = false/");
				return null;
			}
			try
			{
				#region HEADER    
				// The title and the '=' separator have no try of their own, so a failure in either
				// makes the outer catch return null.
				stringCollection.Add(formatLiner.Center(string.Format("{0}", "VELSAREN - INFORMACIJE")));

				try
				{
					// A null or empty card number prints a bracketed placeholder.
					if (!string.IsNullOrEmpty(cardNumber))
						stringCollection.Add(formatLiner.Center(string.Format("[{0}]", cardNumber.GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight))));
					else
					{
						OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error card number empty");
						stringCollection.Add(formatLiner.Center(string.Format("[{0}]", "****")));
					}
				}
				catch (Exception ex)
				{
					OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error on masked card number", ex);
				}

				stringCollection.Add(new string('=', papertWidth));
				#endregion

				try
				{
					if (this.cardSetTransactionResponce == null)
						OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce is NULL");
				}
				catch (Exception ex)
				{
					OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce is NULL", ex);
				}

				try
				{
					if (this.cardSetTransactionResponce != null && this.cardSetTransactionResponce.TransactionItems == null)
						OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce.TransactionItems is NULL");
				}
				catch (Exception ex)
				{
					OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce.TransactionItems is NULL", ex);
				}


				// amountPaymentRedemption holds the amount of the last item with code "998", not a
				// sum. All totals stay zero when the loop throws on a missing response or item
				// list.
				decimal amountPaymentRedemption = 0;
				decimal acceptedPoints = 0;
				decimal acceptedVoucherPoints = 0;
				decimal paymentVoucherRedemption = 0;

				try
				{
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
				catch (Exception ex)
				{
					OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error IxdaTia.TelmeTec.TRANSACTION_ITEM is NULL", ex);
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
				catch (Exception ex)
				{
					OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error check is NULL (100)", ex);
				}

				

				try
				{
					// Online responses add nothing here; offline ones add three centred notice
					// lines across the two tries.
					if (offLineResponse)
						stringCollection.Add(formatLiner.Center("* SERVIS TRENUTNO NEDOSTUPAN *"));
				}
				catch (Exception ex)
				{
					OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error Bodovi po računu", ex);
				}

				try
				{
					if (offLineResponse)
					{
						stringCollection.Add(formatLiner.Center("BODOVI BIĆE NAKNADNO UPISANI"));
						stringCollection.Add(formatLiner.Center("NA VAŠU KARTICU"));
					}
				}
				catch (Exception ex)
				{
					OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error KUPNO SAKUPLJENI BODOVI:", ex);
				}

				try
				{
					if (this.cardResponce != null && this.cardResponce.AccountPeriod != null)
					{
					
						var validFrom = this.cardResponce.AccountPeriod.validFrom;
					}
				}
				catch (Exception ex)
				{
					OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error cardResponce.AccountPeriod.validFrom null exception", ex);
				}

				try
				{
					if (this.cardResponce != null && this.cardResponce.AccountPeriod != null)
					{
						var validTo = this.cardResponce.AccountPeriod.validTo;
					}
				}
				catch (Exception ex)
				{
					OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error cardResponce.AccountPeriod.validTo null exception", ex);
				}

				// True only when a draft payment with payment info reports a pre-redemption amount
				// above zero.
				bool onCasaPaymentExist = loyaltySuperCardPayment != null &&
					loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo != null &&
					loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo.ReceiptAmountBeforeRedemption > 0;

				// The receipt block, with its '-' separator and receipt number, appears only when
				// there is a pre-redemption amount or a positive redemption amount; otherwise the
				// slip goes straight to the partner benefit.
				if (onCasaPaymentExist ||
					amountPaymentRedemption > 0)
				{
					stringCollection.Add(new string('-', papertWidth));

					try
					{
						// Width 42 fits the label and amount on one line; other widths put the
						// amount on a second line under an empty label.
						if (onCasaPaymentExist)
						{
							//allign
							if (papertWidth == 42)
							{
								stringCollection.Add(formatLiner.FormatLine($"Iznos računa prije umanjenja:",
									$"{loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo.ReceiptAmountBeforeRedemption.ToString("N2", Formats.Digits.LocalFull)} {host.User.Point.Sector.Unit.CurrencyDisplayShortName}"));
							}
							else
							{
								stringCollection.Add(formatLiner.FormatLine(
									$"Iznos računa prije umanjenja:", ""));
								stringCollection.Add(formatLiner.FormatLine(String.Empty,
									$"{loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo.ReceiptAmountBeforeRedemption.ToString("N2", Formats.Digits.LocalFull)} {host.User.Point.Sector.Unit.CurrencyDisplayShortName}"));
							}
						}
					}
					catch (Exception ex)
					{
						OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error on loyaltySuperCardPayment", ex);
					}

					// This part has no try of its own, so an exception here ends the slip with
					// null; it uses the same width-42 layout switch.
					if (amountPaymentRedemption > 0)
					{
						//allign
						if (papertWidth == 42)
						{
							stringCollection.Add(formatLiner.FormatLine("Iskorišćeni bodovi na računu:",
							$"{amountPaymentRedemption.ToString("N2", Formats.Digits.LocalFull)} {host.User.Point.Sector.Unit.CurrencyDisplayShortName}"));
						}
						else
						{
							stringCollection.Add(formatLiner.FormatLine("Iskorišćeni bodovi na računu:", ""));
							stringCollection.Add(formatLiner.FormatLine(String.Empty,
							$"{amountPaymentRedemption.ToString("N2", Formats.Digits.LocalFull)} {host.User.Point.Sector.Unit.CurrencyDisplayShortName}"));
						}
					}

					// The receipt reference joins sector id, POS number and one less than the
					// receipt counter: sector 12, POS 3 and counter 458 print 12-3-457.
					stringCollection.Add(formatLiner.FormatLine(
						$"Račun broj:",
						$"{host.User.Point.Sector.Id.ToString("N0", Formats.Digits.Local)}-{host.PosNumber.ToString("N0", Formats.Digits.Local)}-{(host.User.Point.Receipt - 1).ToString("N0", Formats.Digits.Local)}"));
				}


				string klubPartneraBenefit = string.Empty;

				try
				{
					// Formatted N2 here, so the benefit keeps two decimal places.
					if (loyaltySuperCardPayment != null)//ne uzimaj LoyaltySuperCardPaymentInfoCashier?.VelsaRenPartnerskiPopust vec AmountBonusPaymentRedeemed zbog STAMPANJA
						if (loyaltySuperCardPayment.AmountBonusPaymentRedeemed > 0)
							klubPartneraBenefit = loyaltySuperCardPayment.AmountBonusPaymentRedeemed.ToString("N2", Formats.Digits.LocalFull);
				}
				catch (Exception ex)
				{
					OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error on klubPartneraBenefit", ex);
					klubPartneraBenefit = string.Empty;
				}

				// The closing asterisk line is added only with the partner block, so a slip
				// without that block ends after its last other line.
				if (klubPartneraBenefit != string.Empty)
				{
					stringCollection.Add(formatLiner.FormatLine($"#Klub partnera#", string.Empty));
					stringCollection.Add(formatLiner.FormatLine($"ušteda po računu od:", klubPartneraBenefit));
					stringCollection.Add(new string('*', papertWidth));
				}

				return stringCollection;
			}
			catch (Exception ex)
			{
				// Any unhandled exception discards the lines built so far and returns null.
				OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error_general: ", ex);
				return null;
			}
		}
	}
}
