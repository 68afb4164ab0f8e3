/*
 * Builds the logged-on User from the multi-table DataSet returned at logon and publishes it
 * through the host's User property as the final step. Table 0 holds point and sector settings,
 * read both by column name and by fixed ordinal; table 1 holds the operator, table 2 rights, table
 * 3 the point, table 4 shortcut groups, table 5 payment methods and table 7 their tags. Later
 * tables add document codes, static items and extra configuration. Order matters: the
 * payment-method loop compares against voucher and instant-payment ids and the gratis flag read
 * before it, and the cash-back factory is fed payment methods, deposits and ECR methods before its
 * result is read at the end. Optional columns and tables sit behind empty catch blocks or
 * column-count checks so missing data keeps defaults, while plain casts and indexers throw out of
 * the method.
 */
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;

using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Kpos2;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Hosts
{
	internal partial class Host
    {
        /// <summary>
        /// Tables 0, 1 and 3 are read only at row 0, so an empty one throws
        /// IndexOutOfRangeException. The user is assigned to User only at the end, so a failure
        /// leaves the previous User in place, though host fields such as loyaltyComparator, gratis,
        /// Scales and the Kpos2 lists may already have changed.
        /// </summary>
        private void Logon(DataSet ds)
        {
            // i and p are reused scratch values throughout: function codes, payment codes, summary
            // codes and shortcut group keys.
            int i, p;
            string param;

            User user = new User();

			// The factory sees the whole DataSet up front and then collects payment methods,
			// deposits and ECR methods as they are read; its totals are read only near the end.
			PurchaseWithCashBackFactory cashBack = new PurchaseWithCashBackFactory(ds);

			// Surname then first name, joined by a space; a DBNull field turns into an empty
			// string, so a missing part leaves a stray space.
			user.Name = ds.Tables[1].Rows[0]["prezime"] + " " + ds.Tables[1].Rows[0]["ime"];
            user.Id = ds.Tables[1].Rows[0]["SifraRadnika"].ToString();
            user.PuOperatorCode = ds.Tables[1].Rows[0]["PUOperatorCode"].ToString();

            // A value of 1 or less is stored as 0, so 1 becomes 0 while 5 stays 5.
            user.Point.Count = decimal.Parse(ds.Tables[0].Rows[0]["MaksimalnaKolicina"].ToString());
            if (user.Point.Count <= 1)
			{
				user.Point.Count = 0;
			}

            user.Point.Date = (DateTime)ds.Tables[0].Rows[0]["RadniDan"];

            // The assignment inside the condition keeps the text for the body; an empty header
            // leaves Heads at its default.
            if ((param = ds.Tables[0].Rows[0]["HeaderRacuna"].ToString()) != string.Empty)
			{
				user.Point.Heads = param;
			}

			// Direct bool, int and string casts like this throw InvalidCastException when the
			// column is DBNull, which aborts the whole logon.
			user.Point.DisableTradeItemsSearch = (bool)ds.Tables[0].Rows[0]["OnemoguciTasterArtikli"];

            user.Point.Name = ds.Tables[3].Rows[0]["Naziv"].ToString();
            user.Point.Ptr = long.Parse(ds.Tables[3].Rows[0]["Pk_Id"].ToString());
            user.Point.Receipt = long.Parse(ds.Tables[0].Rows[0]["MaksimalniBrojRacuna"].ToString());

            user.Point.Sector.Back = (int)ds.Tables[0].Rows[0]["TipPovracajaRobe"];
            user.Point.Sector.Cover = (bool)ds.Tables[0].Rows[0]["DaLiSeKontroliseIzdataKaucija"];
            user.Point.Sector.Name = ds.Tables[3].Rows[0]["nazivOJ"].ToString();
            user.Point.Sector.Ptr = (int)ds.Tables[3].Rows[0]["Fk_Orgjed"];
            user.Point.Sector.Unit.Lang = (int)ds.Tables[0].Rows[0]["Jezik_id"];
            user.Point.Sector.Unit.Name = ds.Tables[0].Rows[0]["nazivPreduzeca"].ToString();
            user.Point.Sector.Unit.Ptr = (int)ds.Tables[0].Rows[0]["sifra_preduzeca"];
            user.Point.Sector.Unit.Year = (int)ds.Tables[0].Rows[0]["Fk_PoslovnaGodina"];
            user.Point.Sector.UseGenericDocumentsImport = (bool)ds.Tables[0].Rows[0]["MogucImportStavkiIzDokumenta"];
			user.Point.Sector.ExplicitBarcodeTradeItemChoice = (bool)ds.Tables[0].Rows[0]["PrikazListeArtikala_BKPopustArtikal"];
			user.Point.Sector.CardInsertForcedAuthorization = (bool)ds.Tables[0].Rows[0]["AutentifikacijaZaUplatuNaKarticu"];
			// Stored inverted: a true column turns DiscountNonFiscalReceipt off. The same
			// inversion applies to PrintDefaultQuantity, ShowAuthorizationTouchScreen and
			// UseDiscountBlockType below.
			user.Point.Sector.DiscountNonFiscalReceipt = !(bool)ds.Tables[0].Rows[0]["BezStampeSlipovaZaAkcije"];
			user.Point.Sector.Unit.CurrencyDisplayShortName = (string)ds.Tables[0].Rows[0]["SifraValute"];

            // The web loyalty type read next overrides the internal-card choice: 1 gives
            // SuperCard, 2 gives GarraNor, and any other value, a missing column or a failed cast
            // keeps the earlier setting.
            if ((bool)ds.Tables[0].Rows[0]["KoristimInterneKarticeKaoLoyalty"])
			{
				user.Point.Sector.LoyaltyCard = LoyaltyCardType.Internal;
			}
			try
			{
				if ((int)ds.Tables[0].Rows[0]["KoristimTipLoyaltyWeb"] == 1)
				{
					user.Point.Sector.LoyaltyCard = LoyaltyCardType.SuperCard;
				}
				if ((int)ds.Tables[0].Rows[0]["KoristimTipLoyaltyWeb"] == 2)
				{
					user.Point.Sector.LoyaltyCard = LoyaltyCardType.GarraNor;
				}
			}
			catch { }

			// The comparator is built from the final loyalty type, so any further change to
			// LoyaltyCard must happen above this line.
			loyaltyComparator = new Discounts.LoyaltySeriesComparatorFactory().Create(user.Point.Sector.LoyaltyCard);

			user.Point.Stock = (bool)ds.Tables[3].Rows[0]["DaLiZalihe"];
			user.Point.UseLoyalty = (bool)ds.Tables[0].Rows[0]["DaLiSeKoristiLoyaltyPrijavaKupca"];
            user.Point.LoyaltyDisplayText = ds.Tables[0].Rows[0]["TekstSlipLoyaltyBodovi"].ToString();
            user.Point.CheckLoyaltyVoucher = (bool)ds.Tables[0].Rows[0]["daLiSeKontroliseLoyaltiKupon"];
			user.Point.IssueLoyaltyCoupon = (bool)ds.Tables[0].Rows[0]["daLiSeIzdajeLoyaltiKupon"];
			user.Point.IssueMultipleLoyaltyCoupons = (bool)ds.Tables[0].Rows[0]["daLiSeIzdajeViseLoyaltiKupona"];
			user.Point.UseBarcodeCoupons = (bool)ds.Tables[0].Rows[0]["daLiSeKoristeBarkodPopusti"];
			user.Point.UseAlphanumericBarcode = (bool)ds.Tables[0].Rows[0]["daLiSeKoristeAlfaNumerikBarkodovi"];
			user.Point.PrintDefaultQuantity = !(bool)ds.Tables[0].Rows[0]["StampaKolicine1UJednomRedu"];
			user.Point.UseDiscountOnPrinter = (bool)ds.Tables[0].Rows[0]["PrikazProcentaPopustaNaFiskalu"];
            user.Point.ShowAuthorizationTouchScreen = !(bool)ds.Tables[0].Rows[0]["SkrivanjeTastature"];
			user.Point.PrintNonFiscalBacks = (bool)ds.Tables[0].Rows[0]["StampaIseckaZaPovracaj"];
			user.Point.BillDiscountAlternativePrint = (bool)ds.Tables[0].Rows[0]["AlternativnaStampaPopustaNaRacun"];
			// Each optional id falls back to a fixed default when its column is missing or DBNull.
			// These ids are read before the payment-method loop because that loop and the later
			// card and cheque submethod counts compare payment codes against them.
			try { user.Point.ExternalVoucherPosTransactionId = (int)ds.Tables[0].Rows[0]["EksterniVaucerPosTransakcija"]; } catch { user.Point.ExternalVoucherPosTransactionId = 221; }
			try { user.Point.InternalVoucherPosTransactionId = (int)ds.Tables[0].Rows[0]["InterniVaucerPosTransakcija"]; } catch { user.Point.InternalVoucherPosTransactionId = 321; }
			try { user.Point.ExternalOnLineVoucherPosTransactionId = (int)ds.Tables[0].Rows[0]["EksterniVaucerOnLinePosTransakcija"]; } catch { user.Point.ExternalOnLineVoucherPosTransactionId = 0; }
			try { user.Point.GiftVaucerOnLinePosTransakcija = (int)ds.Tables[0].Rows[0]["GiftVaucerOnLinePosTransakcija"]; } catch { user.Point.GiftVaucerOnLinePosTransakcija = 0; }
			try { user.Point.InstantPaymentPosTransactionId = (int)ds.Tables[0].Rows[0]["InstantPlacanjePosTransakcija"]; } catch { user.Point.InstantPaymentPosTransactionId = 0; }
			// Read from local setup, not the DataSet; any failure leaves an empty terminal id.
			try { user.Point.EftTerminalTID = Setup.Get("eft.TID", string.Empty); } catch { user.Point.EftTerminalTID = string.Empty; }
			// True only for the value 1; 0, 2 or any other number gives false.
			try { user.Point.LimitCashControl = (int)ds.Tables[0].Rows[0]["KontrolaLimitaGotovinePOS"] == 1; } catch { user.Point.LimitCashControl = false; }
			try { user.Point.AllowOnLineVoucherStatusRevert = (bool)ds.Tables[0].Rows[0]["DaLiVracanjeStatusaVaucera"]; } catch { user.Point.AllowOnLineVoucherStatusRevert = false; }
			try { user.Point.InternalCardPosTransactionId = (int)ds.Tables[0].Rows[0]["InternaKarticaTransakcija"]; } catch { user.Point.InternalCardPosTransactionId = 0; }
			// On any failure an InvoiceClosingBill built from an empty string is used, so the
			// property is never left unset.
			try { user.Point.InvoiceClosingBill = new InvoiceClosingBillFactory().Create(ds.Tables[0].Rows[0]["PrimenaAkcijaProfaktura"].ToString()); } catch { user.Point.InvoiceClosingBill = new InvoiceClosingBill(string.Empty); }
			// The DBNull test guards the string cast; without a value BarcodeBillFixedPart keeps
			// its default.
			if (ds.Tables[0].Rows[0]["FiksniDeoBarkodaZaBarkodPopustNaRacun"] != DBNull.Value)
			{
				user.Point.BarcodeBillFixedPart = (string)ds.Tables[0].Rows[0]["FiksniDeoBarkodaZaBarkodPopustNaRacun"];
			}
			user.Point.Sector.Unit.UseDiscountBlockType = !(bool)ds.Tables[0].Rows[0]["PrimenaAkcijaNaSveArtikle"];

			// EftCashier is created only when both the user and password columns hold values;
			// otherwise it keeps its default.
			if (ds.Tables[1].Rows[0]["EFT_Korisnik"] != DBNull.Value && ds.Tables[1].Rows[0]["EFT_Lozinka"] != DBNull.Value)
			{
				user.EftCashier = new EftCashier(ds.Tables[1].Rows[0]["EFT_Korisnik"].ToString(), ds.Tables[1].Rows[0]["EFT_Lozinka"].ToString());
			}
			try
			{
				// Unboxing needs a decimal column; a DBNull, other type or missing column falls
				// back to a default EftConfiguration.
				decimal eft_min_installment_amt = (decimal)ds.Tables[1].Rows[0]["EFT_MinimalniIznosRate"];
				user.EftConfiguration = new EftConfiguration(eft_min_installment_amt);
			}
			catch{
				user.EftConfiguration = new EftConfiguration();
			}
			try
			{
				// Two settings are parsed out of one string with defaults of "100" and "1MB" and
				// written as log4net appender values into both config files. The last slot of
				// nodes is a placeholder overwritten with the setting name before each pair of
				// writes. A roll-backup count of 0 or less skips its writes. Any exception is
				// swallowed and leaves the remaining writes undone.
				string log_configuration = ds.Tables[3].Rows[0]["KonfiguracijaLogFajlova"].ToString();
				if (!string.IsNullOrEmpty(log_configuration))
				{
					IStringParserWithSplitter parser = new StringParserWithSplitter();
					StringParse parse_result = parser.Parse(log_configuration,/*default maxSizeRollBackups*/"100",/*default maximumFileSize*/"1MB"
						,StringParseType.IsInt,StringParseType.IsString);
					string max_size_roll_backups = parse_result.Parametar1;
					string maximum_file_size = parse_result.Parametar2;

					IModifierXML modifierXml = new ModifierXML();
					System.Collections.Generic.IList<string> nodes = new string[]{ "configuration", "log4net", "appender", string.Empty };

					if (Converter.Convert2Int(max_size_roll_backups) > 0)
					{
						nodes[nodes.Count - 1] = "maxSizeRollBackups";
						modifierXml.Modify("App.config", nodes, max_size_roll_backups);
						modifierXml.Modify("Albeno.Pos.exe.config", nodes, max_size_roll_backups);
					}
					if (maximum_file_size.Length > 0)
					{
						nodes[nodes.Count - 1] = "maximumFileSize";
						modifierXml.Modify("App.config", nodes, string.Format("{0}", maximum_file_size));
						modifierXml.Modify("Albeno.Pos.exe.config", nodes, string.Format("{0}", maximum_file_size));
					}
				}
			}
			catch {	}

			// These reads use ordinals, not names: column 0 of table 1 and columns 6 and 7 of
			// table 0. Reordering the query's columns silently changes what is read here and in
			// the ordinal reads below.
			user.Ptr = (int)ds.Tables[1].Rows[0][0];
            user.Session.Id = (Guid)ds.Tables[0].Rows[0][7];
            user.Session.Ptr = long.Parse(ds.Tables[0].Rows[0][6].ToString());

			user.Point.CheckoutScaleCheck = (bool)ds.Tables[3].Rows[0]["DaLiKontrolnoMerenje"];
			user.Point.CheckoutScaleCheckAllowWithout = (bool)ds.Tables[3].Rows[0]["DaLiRadiKadaMerenjeNijeDostupno"];
			user.Point.PUTcrCode = ds.Tables[3].Rows[0]["PUTcrCode"].ToString();

			user.Point.Sector.Id = (int)ds.Tables[0].Rows[0][23];

			// PromoL1 is parsed only when column 24 is positive and column 22 holds non-blank
			// text; column 24 is cast directly, so DBNull there throws.
			if (((int)ds.Tables[0].Rows[0][24]) > 0 && !ds.Tables[0].Rows[0].IsNull(22))
			{
				param = ds.Tables[0].Rows[0][22].ToString().Trim();
				if (param.Length > 0)
				{
                    user.Point.Sector.PromoL1 = ParsePromoSms(param);
				}
			}

			// Columns 25 to 28 are optional: each is read only when the table has that many
			// columns and the value is not null, so a narrower result keeps the defaults.
			if (ds.Tables[0].Columns.Count > 25 && !ds.Tables[0].Rows[0].IsNull(25))
			{
				user.Point.Sector.Pricer = (int)ds.Tables[0].Rows[0][25];
			}

			if (ds.Tables[0].Columns.Count > 26 && !ds.Tables[0].Rows[0].IsNull(26))
			{
				user.Point.Sector.AccumulateItems = (bool)ds.Tables[0].Rows[0][26];
			}

			if (ds.Tables[0].Columns.Count > 27 && !ds.Tables[0].Rows[0].IsNull(27))
			{
				// Values outside 0..2 are reset to 0; for example 3 or -1 becomes 0, while 2
				// stays.
				user.Point.Sector.ZeroPrint = int.Parse(ds.Tables[0].Rows[0][27].ToString());
				if (user.Point.Sector.ZeroPrint < 0 || user.Point.Sector.ZeroPrint > 2)
				{
					user.Point.Sector.ZeroPrint = 0;
				}
			}

			if (ds.Tables[0].Columns.Count > 28 && !ds.Tables[0].Rows[0].IsNull(28))
			{
				user.Point.SessoffCheck = (bool)ds.Tables[0].Rows[0][28];
			}

			// gratis is a host field; besides GratisHost it also decides whether payment code 111
			// creates the Gratis payment method later.
			gratis = (bool)ds.Tables[0].Rows[0][19];
			if (gratis && ds.Tables[0].Columns.Count > 20 && !ds.Tables[0].Rows[0].IsNull(20))
			{
				param = ds.Tables[0].Rows[0][20].ToString().Trim();
				if (param.Length > 0)
				{
					user.Point.Sector.GratisHost = param;
				}
			}

			// Matches only the exact text "1".
			if (ds.Tables[0].Rows[0][16].ToString().Equals("1"))
			{
				user.Point.Tariffs = true;
			}

			// For each function code the first row wins, since later duplicates fail the Contains
			// check. added records whether code 18 appeared at all.
			bool added = false;

            if (ds.Tables[2].Rows.Count > 0)
			{
				foreach (DataRow row in ds.Tables[2].Rows)
				{
					i = (int)row["SifraFunkcije"];
					if (!user.Rights.Contains(i))
					{
						user.Rights.Add(i, row["DaLiMoze"].ToString().Equals("1"));
					}

					if (i == 18)
					{
						added = true;
					}
				}
			}

			// Codes missing from table 2 get fixed defaults: 18, 1, 30 and 31 are denied and 22 is
			// allowed.
			if (!added)
			{
				user.Rights.Add(18, false);
			}
            if (!user.Rights.Contains(1))
            {
                user.Rights.Add(1, false);
            }
            if (!user.Rights.Contains(30))
            {
                user.Rights.Add(30, false);
            }
            if (!user.Rights.Contains(22))
            {
                user.Rights.Add(22, true);
            }
            if (!user.Rights.Contains(31))
            {
                user.Rights.Add(31, false);
            }
            // Rows are grouped by column 0 as they arrive, and a group is stored when the key
            // changes and once more after the loop. Rows must be ordered by that key: keys 5, 5,
            // 7, 5 yield three groups, two of them for key 5.
            if (ds.Tables[4].Rows.Count > 0)
            {
                Shortcut shortcut;
                Group group = null;
                p = -1;

                foreach (DataRow row in ds.Tables[4].Rows)
                {
                    i = (int)row[0];
                    if (p != i)
                    {
                        if (group != null && group.Shortcuts.Count > 0)
                        {
                            user.Groups.Add(group);
                        }
                        group = new Group(row[4].ToString(), int.Parse(row[3].ToString()));
                        p = i;
                    }
                    // The shortcut is enabled when column 1 equals 1; every new group gets its
                    // first shortcut from the row that created it.
                    group.Shortcuts.Add(new Shortcut((int)row[7], row[8].ToString(), int.Parse(row[6].ToString()), (int)row[1] == 1));
                }

                if (group != null && group.Shortcuts.Count > 0)
                {
                    user.Groups.Add(group);
                }
            }

            // Maps a payment code to the tag collection of its submethod, so table 7 tags can be
            // attached by code after the payment loop.
            SortedList paymentMethodsTag = new SortedList();
			bool checkPartnerWithoutProcessing = false;
			bool checkTotalerWithoutProcessing = false;

			// A cash submethod is added before the loop under the cash group's own id.
			user.Point.Sector.Cashs.PaymentSubethods.Add(new Albeno.Pos.PaymentSubmethod(user.Point.Sector.Cashs.Id, Albeno.Pos.UI.Strings.List[90]));
            // Read from the host's existing staticItems, not from table 13, which is loaded into
            // the user further down.
            int partner_advance_id = Converter.Convert2Int(staticItems[StaticItemType.AdvancedPaymentId].Value);

			// Summary code (ZbirnaSifra) 1 maps to cash, 2 to cheque and any other value to card.
			// Every row is stored under its own code before the special handling below.
			if (ds.Tables[5].Rows.Count > 0)
			{
				user.Point.Sector.PaymentMethods = new PaymentMethodDictionary();
				int ecrIndex = -1;
				foreach (DataRow row in ds.Tables[5].Rows)
                {
					i = int.Parse(row["Sifra"].ToString());
					p = int.Parse(row["ZbirnaSifra"].ToString());
					Albeno.Pos.Devices.PaymentType type;
					switch (p)
                    {
						case 1:
							type = Albeno.Pos.Devices.PaymentType.Cash;
							break;
						case 2:
							type = Albeno.Pos.Devices.PaymentType.Cheque;
							break;
						default:
                            type = Albeno.Pos.Devices.PaymentType.Card;
							break;
                    }
                    PaymentMethod paymentMethod = new PaymentMethod(i, type);
                    user.Point.Sector.PaymentMethods[i] = paymentMethod;
					paymentMethod.Back = decimal.Parse(row["MaxIznosKusura"].ToString());
					paymentMethod.Start = decimal.Parse(row["MinimalniIznos"].ToString());
					paymentMethod.Stop = decimal.Parse(row["LimitIznosa"].ToString());
					paymentMethod.LoyaltyConditioned = (bool)row["LoyaltyKarticaObavezna"];
					try { paymentMethod.Hide = (bool)row["NePrikazuj"]; } catch { paymentMethod.Hide = false; }
					// Each method with a non-empty ECR mode gets the next index in
					// PaymentMethodsECR, starting at 0, so the indices come out 0, 1, 2 in row
					// order. The cash-back pass near the end relies on that.
					try { paymentMethod.ECRmode = row["ECRmod"].ToString(); } catch { paymentMethod.ECRmode = string.Empty; }
                    if (!string.IsNullOrEmpty(paymentMethod.ECRmode))
                    {
						ecrIndex++;
						user.Point.Sector.PaymentMethodsECR[ecrIndex] = paymentMethod;
                    }

					// Only the first matching row becomes InstantPayment. The else below belongs
					// only to the partner-advance test, so the instant method still goes through
					// cash-back registration and the code switch.
					if (i == user.Point.InstantPaymentPosTransactionId && user.Point.Sector.InstantPayment == null)
					{
						user.Point.Sector.InstantPayment = paymentMethod;
						user.Point.Sector.InstantPayment.Tags.Add(new PaymentMethod.Tag(827, null, null));
						user.Point.Sector.InstantPayment.Tags.Add(new PaymentMethod.Tag(3486, null, null));
					}
					// The partner-advance method is excluded from cash-back registration and from
					// all code-specific handling below.
					if (partner_advance_id > 0 && i == partner_advance_id && user.Point.Sector.PartnerAdvance == null)
					{
						user.Point.Sector.PartnerAdvance = paymentMethod;
						user.Point.Sector.PartnerAdvance.Tags.Add(new PaymentMethod.Tag(827, "Referentni broj dokumenta", null));
						user.Point.Sector.PartnerAdvance.Tags.Add(new PaymentMethod.Tag(830, "Referentni datum i vreme dokumenta", null));
					}
					else
					{
						cashBack.AddCashBack(paymentMethod);

						switch (i)
						{
							// Cases 1 to 3 parse the same amounts again. Codes 2 and 3 also raise
							// the flags that may later insert a generic cheque or card submethod.
							case 1:
								paymentMethod.Stop = decimal.Parse(row["LimitIznosa"].ToString());
								break;
							case 2:
								checkPartnerWithoutProcessing = true;
								paymentMethod.Back = decimal.Parse(row["MaxIznosKusura"].ToString());
								paymentMethod.Start = decimal.Parse(row["MinimalniIznos"].ToString());
								paymentMethod.Stop = decimal.Parse(row["LimitIznosa"].ToString());
								break;
							case 3:
								checkTotalerWithoutProcessing = true;
								paymentMethod.Back = decimal.Parse(row["MaxIznosKusura"].ToString());
								paymentMethod.Start = decimal.Parse(row["MinimalniIznos"].ToString());
								paymentMethod.Stop = decimal.Parse(row["LimitIznosa"].ToString());
								break;
							case 6:
								break;
							case 8:
								// Partner gets a new PaymentMethod, not the stored one. Its type
								// mapping differs from the general one: summary code 1 is cash, 3
								// is card and anything else is cheque, so a summary code of 4 is a
								// card above but a cheque here. Only the first code-8 row counts.
								if (user.Point.Sector.Partner == null)
								{
									p = int.Parse(row["ZbirnaSifra"].ToString());
									switch (p)
									{
										case 1:
											user.Point.Sector.Partner = new PaymentMethod(8, Albeno.Pos.Devices.PaymentType.Cash);
											break;
										case 3:
											user.Point.Sector.Partner = new PaymentMethod(8, Albeno.Pos.Devices.PaymentType.Card);
											break;
										case 2:
										default:
											user.Point.Sector.Partner = new PaymentMethod(8, Albeno.Pos.Devices.PaymentType.Cheque);
											break;
									}
								}
								break;
							case 101:
								// UserCards is also a separate object, typed by the general
								// mapping with two fixed tags; its existence later enables reading
								// table 10.
								if (user.Point.Sector.UserCards == null)
								{
									p = int.Parse(row["ZbirnaSifra"].ToString());
									switch (p)
									{
										case 1:
											user.Point.Sector.UserCards = new PaymentMethod(101, Albeno.Pos.Devices.PaymentType.Cash);
											break;
										case 2:
											user.Point.Sector.UserCards = new PaymentMethod(101, Albeno.Pos.Devices.PaymentType.Cheque);
											break;
										default:
											user.Point.Sector.UserCards = new PaymentMethod(101, Albeno.Pos.Devices.PaymentType.Card);
											break;
									}
									user.Point.Sector.UserCards.Tags.Add(new PaymentMethod.Tag(826, null, null));
									user.Point.Sector.UserCards.Tags.Add(new PaymentMethod.Tag(827, null, null));
								}
								break;
							case 111:
								// Created only when the gratis flag from table 0 is set and only
								// from the first code-111 row.
								if (gratis && user.Point.Sector.Gratis == null)
								{
									p = int.Parse(row["ZbirnaSifra"].ToString());
									switch (p)
									{
										case 1:
											user.Point.Sector.Gratis = new PaymentMethod(111, Albeno.Pos.Devices.PaymentType.Cash);
											break;
										case 2:
											user.Point.Sector.Gratis = new PaymentMethod(111, Albeno.Pos.Devices.PaymentType.Cheque);
											break;
										default:
											user.Point.Sector.Gratis = new PaymentMethod(111, Albeno.Pos.Devices.PaymentType.Card);
											break;
									}
								}
								break;
							case 151:
								if (user.Point.Sector.Totaler == null)
								{
									p = int.Parse(row["ZbirnaSifra"].ToString());
									switch (p)
									{
										case 1:
											user.Point.Sector.Totaler = new PaymentMethod(151, Albeno.Pos.Devices.PaymentType.Cash);
											break;
										case 2:
											user.Point.Sector.Totaler = new PaymentMethod(151, Albeno.Pos.Devices.PaymentType.Cheque);
											break;
										default:
											user.Point.Sector.Totaler = new PaymentMethod(151, Albeno.Pos.Devices.PaymentType.Card);
											break;
									}
								}
								break;
							case 251:
								// The first code-251 row becomes EftPayment. In SCO mode every
								// code-251 row also adds a card submethod.
								if (user.Point.Sector.EftPayment == null)
								{
									user.Point.Sector.EftPayment = paymentMethod;
								}
								if (SCO.Configuration.JE_SCO)
								{
									PaymentSubmethod paymentSubmethod = new PaymentSubmethod(i, row["naziv"].ToString());
									user.Point.Sector.Cards.PaymentSubethods.Add(paymentSubmethod);
								}
								break;
							case 651:
								// Codes 651, 652 and 699 keep the stored PaymentMethod object
								// itself, first row only, and 651 and 699 get the same two fixed
								// tags.
								if (user.Point.Sector.ProfitApp == null)
								{
									user.Point.Sector.ProfitApp = paymentMethod;
									user.Point.Sector.ProfitApp.Tags.Add(new PaymentMethod.Tag(827, null, null));
									user.Point.Sector.ProfitApp.Tags.Add(new PaymentMethod.Tag(3486, null, null));
								}
								break;
							case 652:
								if (user.Point.Sector.PaymentTaxFree == null)
								{
									user.Point.Sector.PaymentTaxFree = paymentMethod;
								}
								break;
							case 699:
								if (user.Point.Sector.ProfitAppBacks == null)
								{
									user.Point.Sector.ProfitAppBacks = paymentMethod;
									user.Point.Sector.ProfitAppBacks.Tags.Add(new PaymentMethod.Tag(827, null, null));
									user.Point.Sector.ProfitAppBacks.Tags.Add(new PaymentMethod.Tag(3486, null, null));
								}
								break;
							default:
								// Hidden methods get no submethod. A visible one joins the cheque
								// list for summary code 2 or the card list for 3; other summary
								// codes create a submethod that joins neither list but is still
								// registered for tags.
								if (!paymentMethod.Hide)
								{
									PaymentSubmethod paymentSubmethod = new PaymentSubmethod(i, row["naziv"].ToString());
									switch (p)
									{
										case 2:
											user.Point.Sector.Cheques.PaymentSubethods.Add(paymentSubmethod);
											break;
										case 3:
											user.Point.Sector.Cards.PaymentSubethods.Add(paymentSubmethod);
											break;
									}
									paymentSubmethod.LoyaltyConditioned = (bool)row["LoyaltyKarticaObavezna"];
									if (!paymentMethodsTag.Contains(i))
									{
										paymentMethodsTag.Add(i, paymentSubmethod.Tags);
									}
								}
								break;
						}
                    }
                }
            }

			// Read only when the DataSet has more than 10 tables and a code-101 row created
			// UserCards; each code is trimmed and upper-cased.
			if (ds.Tables.Count > 10 && user.Point.Sector.UserCards!=null)
			{
				foreach (DataRow row in ds.Tables[10].Rows)
				{
                    user.Point.Sector.Inserts.Add(new Insert((int)row[0], row[1].ToString().Trim().ToUpper(), (int)row[2]));
				}
			}

			// A limit of 0 is treated as no limit.
			if (user.Point.Sector.Cashs.Stop == 0)
			{
				user.Point.Sector.Cashs.Stop = decimal.MaxValue;
			}

			if (user.Point.Sector.Cashs.PaymentSubethods.Count == 0)
			{
				user.Point.Sector.Cashs.PaymentSubethods.Add(new PaymentSubmethod(user.Point.Sector.Cashs.Id, Albeno.Pos.UI.Strings.List[90]));
			}

			// Counts card submethods other than code 121 and the voucher and instant-payment ids.
			// When none remain, a generic card submethod is inserted at the front: with only the
			// default external voucher 221 present, the count is 0 and the entry is added. This
			// check and the cheque one run only here, so flags set by the later table 15 and 18
			// loops do not trigger them.
			if (checkTotalerWithoutProcessing)
			{
				i = 0;
				foreach (PaymentSubmethod item in user.Point.Sector.Cards.PaymentSubethods)
				{
					if (item.Id != 121 && item.Id != user.Point.ExternalVoucherPosTransactionId && item.Id != user.Point.InternalVoucherPosTransactionId && item.Id != user.Point.ExternalOnLineVoucherPosTransactionId && item.Id != user.Point.GiftVaucerOnLinePosTransakcija && item.Id != user.Point.InstantPaymentPosTransactionId)
					{
						i++;
					}
				}
				if (i == 0)
				{
					user.Point.Sector.Cards.PaymentSubethods.Insert(0, new PaymentSubmethod(user.Point.Sector.Cards.Id, Albeno.Pos.UI.Strings.List[91]));
				}
			}

			if (checkPartnerWithoutProcessing)
			{
				i = 0;
				foreach (Albeno.Pos.PaymentSubmethod item in user.Point.Sector.Cheques.PaymentSubethods)
				{
					if (item.Id != 121 && item.Id != user.Point.ExternalVoucherPosTransactionId && item.Id != user.Point.InternalVoucherPosTransactionId && item.Id != user.Point.ExternalOnLineVoucherPosTransactionId && item.Id != user.Point.GiftVaucerOnLinePosTransakcija && item.Id != user.Point.InstantPaymentPosTransactionId)
					{
						i++;
					}
				}
				if (i == 0)
				{
					user.Point.Sector.Cheques.PaymentSubethods.Insert(0, new PaymentSubmethod(user.Point.Sector.Cheques.Id, Albeno.Pos.UI.Strings.List[92]));
				}
			}

			// Every deposit row goes to the cash-back factory first, which can then skip it. Code
			// 505 becomes the end-of-session deposit instead of a list entry, and code 7 is kept
			// only when the return type read from table 0 is 1. A "-" in column 4 marks the
			// deposit's sign.
			if (ds.Tables[6].Rows.Count > 0)
			{
				foreach (DataRow row in ds.Tables[6].Rows)
                {
                    i = int.Parse(row[1].ToString());
					cashBack.AddDepositCashBack(new Deposit(i, row[2].ToString(), row[4].ToString().Equals("-")));
					if (cashBack.SkipDepositCashBack(i))
					{
						continue;
					}
					if (i == 505)
					{
						user.Point.Sector.EDepositOnEndSession = new Deposit(i, row[2].ToString(), row[4].ToString().Equals("-"));
						continue;
					}
					if (i == 7 && user.Point.Sector.Back != 1)
					{
						continue;
					}
					user.Point.Sector.Deposits.Add(new Deposit(i, row[2].ToString(), row[4].ToString().Equals("-")));
				}
            }

			// Tests only whether code 7 has an entry, not its allowed value; it runs after the
			// deposits, so code 7 was already filtered by the unmodified return type.
			if (!user.Rights.Contains(7))
			{
				user.Point.Sector.Back = 0;
			}

			// Column 1 selects the payment code, column 0 the tag id, and columns 2 and 3 the
			// label and value. Codes 2 and 3 add to the group-level cheque and card tags. Code 8
			// keeps only tag 830, and code 251 only the two listed tags, each with a UI label in
			// place of column 2. Other codes reach a submethod through paymentMethodsTag, and
			// unknown codes are dropped.
			if (ds.Tables[7].Rows.Count > 0)
			{
				foreach (DataRow row in ds.Tables[7].Rows)
				{
					i = int.Parse(row[1].ToString());
					switch (i)
					{
						case 2:
							user.Point.Sector.Cheques.Tags.Add(new PaymentMethod.Tag(int.Parse(row[0].ToString()), row[2].ToString(), row[3].ToString()));
							break;
						case 3:
							user.Point.Sector.Cards.Tags.Add(new PaymentMethod.Tag(int.Parse(row[0].ToString()), row[2].ToString(), row[3].ToString()));
							break;
						case 8:
							if (user.Point.Sector.Partner != null)
							{
								p = int.Parse(row[0].ToString());
								if (p == 830)
								{
									user.Point.Sector.Partner.Tags.Add(new PaymentMethod.Tag(p, Albeno.Pos.UI.Strings.List[145], row[3].ToString()));
								}
							}
							break;
						case 251:
							if(user.Point.Sector.EftPayment != null)
							{
								p = int.Parse(row[0].ToString());
								switch (p)
								{
									case 827: //transaction type
										user.Point.Sector.EftPayment.Tags.Add(new PaymentMethod.Tag(p, Albeno.Pos.UI.Strings.List[450], row[3].ToString()));
										break;
									case 3486: //transaction reference
										user.Point.Sector.EftPayment.Tags.Add(new PaymentMethod.Tag(p, Albeno.Pos.UI.Strings.List[479], row[3].ToString()));
										break;
									default:
										break;
								}
							}
							break;
						default:
							if (paymentMethodsTag.Contains(i))
							{
								((PaymentMethod.TagCollection) paymentMethodsTag[i]).Add(new PaymentMethod.Tag(int.Parse(row[0].ToString()), row[2].ToString(), row[3].ToString()));
							}
							break;
					}
				}
			}

			// Each pattern is set only when non-empty and trimmed after that test, so a
			// whitespace-only value ends up as an empty string.
			this.Scales.Digits = int.Parse(ds.Tables[0].Rows[0]["BrojDecimalaNaVagi"].ToString());
			if ((param = ds.Tables[0].Rows[0]["RegExZaEaneSaVage"].ToString()) != string.Empty)
			{
				this.Scales.Regular = param.Trim();
			}
			if ((param = ds.Tables[0].Rows[0]["RegExZaSpecialEaneSaVage"].ToString()) != string.Empty)
			{
				this.Scales.RegularSpecial = param.Trim();
			}
			if ((param = ds.Tables[0].Rows[0]["RegExZaEaneSaBrojacice"].ToString()) != string.Empty)
			{
				this.Scales.RegularKpos = param.Trim();
			}
			// Tables 8, 9 and 11 feed Kpos2 only when it exists and the table is present. Rows are
			// appended to the existing lists without clearing them.
			if (this.Kpos2 != null)
			{
				if (ds.Tables.Count > 8 && ds.Tables[8].Rows.Count > 0)
				{
					decimal value;
					foreach (DataRow row in ds.Tables[8].Rows)
					{
						value = (decimal) row[1];
						// Only values strictly between 0 and 100 are kept: 20 is added, 0 and 100
						// are dropped.
						if (value > 0 && value < 100)
							this.Kpos2.Discounts.Add(new ReceiptRecord.DiscountItem((decimal) row[0], value));
					}
				}
				if (ds.Tables.Count > 9 && ds.Tables[9].Rows.Count > 0)
				{
					foreach (DataRow row in ds.Tables[9].Rows)
					{
						decimal pdv = (decimal) row[1];
						if (pdv > 0 && pdv < 100)
						{
							this.Kpos2.Discounts2.Add(new ReceiptRecord.DiscountItem((decimal) row[0], pdv));
						}
					}
				}
				if (this.Kpos2 != null && ds.Tables.Count > 11 && ds.Tables[11].Rows.Count > 0)
				{
					foreach (DataRow row in ds.Tables[11].Rows)
					{
						Albeno.Pos.Kpos2.Select select = new Albeno.Pos.Kpos2.Select(0, row[0].ToString().Trim().ToUpper());
						this.Kpos2.Selects.Add(select);
					}
				}
			}

            // Tables 12, 13 and 14 are read without guards, so a missing table or DBNull code
            // throws. A flag that is not a short or is null counts as 0, and only flag 1 adds the
            // code to the web-shop list too.
            foreach (DataRow dr in ds.Tables[12].Rows)
            {
                short webShopFlag = 0;
                try { webShopFlag = (short)dr["flag"]; } catch { webShopFlag = 0; }
                user.Point.Sector.ImportDocumentAlphaCodes.Add((string)dr["alfaSifraDok"]);
                if (webShopFlag == 1)
                {
                    user.Point.Sector.ImportDocumentAlphaCodesWebShop.Add((string)dr["alfaSifraDok"]);
                }
            }

            // Built in a local collection and assigned whole; the same instance is used again
            // below for ProfitApp, cash-back printing and the discount flag.
            StaticItemsCollection tempStaticItems = new StaticItemsCollection();
            foreach (DataRow dr in ds.Tables[13].Rows)
            {
                StaticItem staticItem = new StaticItem(
                (StaticItemType)dr["Fk_StaticneStavke"],
                (StaticItemDataType)dr["TipPodatka"], (string)dr["Parametar"]);

                tempStaticItems.Add(staticItem.ItemType, staticItem);
            }
			user.Point.StaticItems = tempStaticItems;

			foreach (DataRow dr in ds.Tables[14].Rows)
			{
				user.Point.Sector.ExportDocumentAlphaCodes.Add((string)dr["alfaSifraDok_DodatnaFaktura"]);
			}

			// Web-credit methods use the same summary-code typing but never require a loyalty
			// card. Codes 1 to 3 only get their amounts; other codes add a submethod to WebCredits
			// when the summary code is 1, 2 or 3.
			if (ds.Tables[15].Rows.Count > 0)
			{

				user.Point.Sector.PaymentMethodsWebCredit = new PaymentMethodDictionary();
				p = -1;
				foreach (DataRow row in ds.Tables[15].Rows)
				{
					i = int.Parse(row["Sifra"].ToString());
					p = int.Parse(row["ZbirnaSifra"].ToString());
					Albeno.Pos.Devices.PaymentType type;
					switch (p)
					{
						case 1:
							type = Albeno.Pos.Devices.PaymentType.Cash;
							break;
						case 2:
							type = Albeno.Pos.Devices.PaymentType.Cheque;
							break;
						default:
							type = Albeno.Pos.Devices.PaymentType.Card;
							break;
					}
					PaymentMethod paymentMethod = new PaymentMethod(i, type);
					user.Point.Sector.PaymentMethodsWebCredit[i] = paymentMethod;
					paymentMethod.Back = decimal.Parse(row["MaxIznosKusura"].ToString());
					paymentMethod.Start = decimal.Parse(row["MinimalniIznos"].ToString());
					paymentMethod.Stop = decimal.Parse(row["LimitIznosa"].ToString());
					paymentMethod.LoyaltyConditioned = false;

					switch (i)
					{
						case 1:
							paymentMethod.Stop = decimal.Parse(row["LimitIznosa"].ToString());
							break;
						case 2:
							checkPartnerWithoutProcessing = true;
							paymentMethod.Back = decimal.Parse(row["MaxIznosKusura"].ToString());
							paymentMethod.Start = decimal.Parse(row["MinimalniIznos"].ToString());
							paymentMethod.Stop = decimal.Parse(row["LimitIznosa"].ToString());
							break;
						case 3:
							checkTotalerWithoutProcessing = true;
							paymentMethod.Back = decimal.Parse(row["MaxIznosKusura"].ToString());
							paymentMethod.Start = decimal.Parse(row["MinimalniIznos"].ToString());
							paymentMethod.Stop = decimal.Parse(row["LimitIznosa"].ToString());
							break;
						default:
							PaymentSubmethod paymentSubmethod = new PaymentSubmethod(i, row["naziv"].ToString());
							switch (p)
							{
								case 1:
								case 2:
								case 3:
								user.Point.Sector.WebCredits.PaymentSubethods.Add(paymentSubmethod);
								break;
							}
							paymentSubmethod.LoyaltyConditioned = false;
							break;
					}
				}
			}

			//CollectionCardClub
			try
			{
                // The list is assigned only after every row converts; any failure leaves
                // CollectionCardClub unchanged.
                System.Collections.Generic.IList<LoyaltyCardClub> list = new System.Collections.Generic.List<LoyaltyCardClub>();
				foreach (DataRow dr in ds.Tables[16].Rows)
				{
                    ILoyaltyCardClubConfiguration club_configuration = new LoyaltyCardClubConfigurationSuperKlub(dr);
                    LoyaltyCardClub item = club_configuration.GetLoyaltyCardClub();
                    list.Add(item);
				}

                user.Point.CollectionCardClub = list;
			}
			catch
			{
			}
			try
			{
				// Codes read before a failing row stay in the list; the rest are skipped.
				foreach (DataRow dr in ds.Tables[17].Rows)
				{
					user.Point.Sector.ImportWposDocumentAlphaCodes.Add((string)dr["alfaSifraDok"]);
				}
			}
			catch
			{
			}
			PaymentMethodDocument paymentMethodDocument = new PaymentMethodDocument();
			try
			{
				if (ds.Tables[18].Rows.Count > 0)
				{
					// Only the first row of table 18 is processed; firstRowDone stops the loop on the
					// second pass.
					bool firstRowDone = false;
					foreach (DataRow row in ds.Tables[18].Rows)
					{
						if (firstRowDone)
						{
							break;
						}
						i = int.Parse(row["Sifra"].ToString());
						p = int.Parse(row["ZbirnaSifra"].ToString());
						Albeno.Pos.Devices.PaymentType type;
						switch (p)
						{
							case 1:
								type = Albeno.Pos.Devices.PaymentType.Cash;
								break;
							case 2:
								type = Albeno.Pos.Devices.PaymentType.Cheque;
								break;
							default:
								type = Albeno.Pos.Devices.PaymentType.Card;
								break;
						}
						PaymentMethod paymentMethod = new PaymentMethod(i, type);
						paymentMethodDocument.SetPaymentMethodDocument(paymentMethod, row["AlfaSifraDokumenta"].ToString());
						paymentMethod.Back = decimal.Parse(row["MaxIznosKusura"].ToString());
						paymentMethod.Start = decimal.Parse(row["MinimalniIznos"].ToString());
						paymentMethod.Stop = decimal.Parse(row["LimitIznosa"].ToString());
						paymentMethod.LoyaltyConditioned = false;

						switch (i)
						{
							case 1:
								paymentMethod.Stop = decimal.Parse(row["LimitIznosa"].ToString());
								break;
							case 2:
								checkPartnerWithoutProcessing = true;
								paymentMethod.Back = decimal.Parse(row["MaxIznosKusura"].ToString());
								paymentMethod.Start = decimal.Parse(row["MinimalniIznos"].ToString());
								paymentMethod.Stop = decimal.Parse(row["LimitIznosa"].ToString());
								break;
							case 3:
								checkTotalerWithoutProcessing = true;
								paymentMethod.Back = decimal.Parse(row["MaxIznosKusura"].ToString());
								paymentMethod.Start = decimal.Parse(row["MinimalniIznos"].ToString());
								paymentMethod.Stop = decimal.Parse(row["LimitIznosa"].ToString());
								break;
							default:
								PaymentSubmethod paymentSubmethod = new PaymentSubmethod(i, row["naziv"].ToString());
								switch (p)
								{
									case 1:
									case 2:
									case 3:
									paymentMethod.PaymentSubethods.Add(paymentSubmethod);
									break;
								}
								paymentSubmethod.LoyaltyConditioned = false;
								break;
						}
						firstRowDone = true;
					}
				}
			}
			catch
			{
			}
			// Assigned whether or not table 18 existed or its row parsed, so the property always
			// holds a document object.
			user.Point.Sector.PaymentMethodsAddministrativeBan = paymentMethodDocument;
			try
			{
				foreach (DataRow dr in ds.Tables[19].Rows)
				{
					// Only rows whose column 1 is 6068 contribute a code.
					if (int.Parse(dr[1].ToString()) == 6068)
					{
						user.Point.Sector.ExportDocumentAlphaCodesItems2Doc.Add((string)dr["alfaSifraDok"]);
					}
				}
			}
			catch
			{
			}

			//RegexLoyalty
			try
			{
                System.Collections.Generic.List<string> regex_loyalty_register_prompt = new System.Collections.Generic.List<string>();
				foreach (DataRow dr in ds.Tables[20].Rows)
				{
                    regex_loyalty_register_prompt.Add(dr["REGEX_LOYALTY_PROMPT"].ToString());
				}

                // As with the card clubs, the list replaces the property only when all rows are
                // read.
                user.Point.RegexLoyaltyRegisterPrompt = regex_loyalty_register_prompt;
			}
			catch
			{
			}

			try
			{
				// On any failure the flag object is replaced by a fresh default instance.
				externalServiceFlag.SetConfig(ds.Tables[22]);
			}
			catch
			{
				externalServiceFlag = new ExternalServiceFlagUtil();
			}

			//CashBack
			for (i = 0; i < user.Point.Sector.PaymentMethodsECR.Count; i++)
			{
				cashBack.AddPaymentCashBack(user.Point.Sector.PaymentMethodsECR[i]);
			}

			try
			{
				foreach (DataRow dr in ds.Tables[24].Rows)
				{
					// Column 1 routes each code: 7796 to BacksDocumentBo, 9372 to
					// BacksDocumentBill, anything else is ignored.
					if (int.Parse(dr[1].ToString()) == 7796)
					{
                        user.Point.Sector.BacksDocumentBo.Add((string)dr["alfaSifraDok"]);
                    }
                    if(int.Parse(dr[1].ToString()) == 9372)
                    {
                        user.Point.Sector.BacksDocumentBill.Add((string)dr["alfaSifraDok"]);
                    }
				}
			}
			catch
			{
			}

			try
			{
				foreach (DataRow dr in ds.Tables[25].Rows)
				{
					user.Point.Sector.PartnerDocumentEmbassies.Add((string)dr["alfaSifraDok"]);
				}
			}
			catch
			{
			}

			StaticItemTable type_call = StaticItemTable.Null;
			StaticItemTableHelper helper = new StaticItemTableHelper();
			StaticItemsStringBuilderCollection stringBuilderCollection = new StaticItemsStringBuilderCollection();
			// type_call starts as Null, so the first row only opens a group. count ensures the
			// final group is stored only when table 26 had rows. For keys A, A, B the collection
			// gets two helpers, while A, B, A adds A twice.
			int count = 0;

			// Rows must be grouped by FK_STAT_ITEM_TAB. Each group is stored when the next one
			// begins, and the last one after the loop.
			foreach (DataRow dr in ds.Tables[26].Rows)
			{
				count++;

				if(type_call != (StaticItemTable)dr["FK_STAT_ITEM_TAB"])
				{
					if (type_call != StaticItemTable.Null)
					{
						stringBuilderCollection.Add(type_call, helper);
					}

					type_call = (StaticItemTable)dr["FK_STAT_ITEM_TAB"];
					helper = new StaticItemTableHelper();
				}
				helper.AddValue((string)dr["CONFIG_VALUE"]);
			}
			if (count > 0)
			{
				stringBuilderCollection.Add(type_call, helper);
			}

			user.Point.StaticItemsStringBuilder = stringBuilderCollection;

			// When table 27 is absent the host's previous gift list is left as it was. Columns 2
			// and 4 are unboxed as short and then widened to int.
			if (ds.Tables.Count > 27)
			{
				depositPaymentGifts.Clear();
				foreach (DataRow dr in ds.Tables[27].Rows)
				{
					depositPaymentGifts.Add(new DepositPaymentGift((DepositPaymentGroup)dr[0]
						, new DepositPayment((int)dr[1], (int)(short)dr[2])
						, new DepositPayment((int)dr[3], (int)(short)dr[4])));
				}
			}

			// Uses the table 13 items now on the user and reads table 5 a second time for the
			// returns configuration.
			int enable_goods_replacement_on_backs = user.Point.StaticItems.GetInteger(StaticItemType.EnableGoodsReplacementOnBacks);
			this.backs2PayConfiguration = Backs2PayConfigurationFactory.Create(ds.Tables[5], enable_goods_replacement_on_backs);

			Albeno.Pos.ProfitApp.HostConfiguration configuration = new Albeno.Pos.ProfitApp.HostConfiguration();

			// The same HostConfiguration instance is filled for the sector's Ptr and then passed
			// to the ProfitApp configuration entry.
			Albeno.Pos.ProfitApp.IStaticItemsSectorConfiguration profitAppHostConfiguration = new ProfitAppSectorConfiguration(configuration);
			StaticItemsSector(profitAppHostConfiguration, Albeno.Pos.ProfitApp.HostConfigurationType.ProfitApp, user.Point.Sector.Ptr);

			hostConfigurationCollection.AddDataTypeConfiguration(new ProfitAppConfigurations(tempStaticItems, user.Point.Sector, configuration));

			// Read only after all payment methods, deposits and ECR methods have been given to the
			// factory.
			user.Point.Sector.PurchaseWithCashBackConfiguration = new PurchaseWithCashBackConfiguration(cashBack.GetPurchaseWithCashBackDefine()
            	, cashBack.PurchaseWithCashBackMaxValueGlobal, cashBack.PurchaseWithCashBackPRedefinedValues);

			// Both printer texts come from the string builders grouped from table 26.
			user.Point.PrinterCustomText = new SuperCardSlipCustomFactory().Create(tempStaticItems, stringBuilderCollection.GetStringBuilder(
				StaticItemTable.PrintAdditionalTextSuperCardSlip));

			user.Point.PrintCustomFooterTextPosTransactionSlip = stringBuilderCollection.GetStringBuilder(StaticItemTable.PrintCustomFooterTextPosTransactionSlip);

			AllowDiscountModifiersEqualPrice = tempStaticItems.GetBoolean(StaticItemType.AllowModifiersEqualPriceDiscount);

			// Published last, after every table has been read.
			this.User = user;
        }
    }
}
