/*
 * Turns a discount id into an IReceiptModifier that the host applies to receipts, with one getter
 * per discount kind. Each getter follows the same path. It logs, calls a stored procedure on the
 * shared connection with the company id from User.Point.Sector.Unit.Ptr and the discount id, and
 * fills a DataSet. It then checks the number of result tables and returns a NullReceiptModifier
 * when too few come back. Otherwise it maps row 0 of table 0 as the discount header and the later
 * tables as item, series or card lists. Several modifiers receive this host, and some also receive
 * the shared loyaltyComparator, pointItemsExtension or manualBillDiscountPerformer fields.
 */
using System;
using System.Data.SqlClient;
using Albeno.Pos.Configuration;
using Albeno.Pos.Discounts;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Hosts
{
    internal partial class Host
    {
        /// <summary>
        /// Builds a mix-and-match discount: a validity window, a piece count and a percentage that
        /// apply to the set of items listed in the second result table.
        /// </summary>
        private IReceiptModifier GetMixMatchReceiptModifier(int id, NonFiscalReceiptConfiguration configuration)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting MixMatchReceiptModifier for discountId {0}.", id);
            }

            // CommandTimeout is in seconds. SqlDataAdapter.Fill opens the shared connection if it
            // is closed and restores its previous state afterwards, so callers need not open it
            // first.
            SqlCommand cmd = new SqlCommand("sp_PosGetAkcijaMixMatch", connection)
            {
                CommandType = System.Data.CommandType.StoredProcedure,
                CommandTimeout = 60,
            };
            // Every getter here scopes the procedure by company with this same value, taken from
            // the current user's unit.
            cmd.Parameters.Add("@sifra_preduzeca", System.Data.SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@Fk_Akcije", System.Data.SqlDbType.Int).Value = id;
            cmd.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

            SqlDataAdapter da = new SqlDataAdapter(cmd);

            System.Data.DataSet ds = new System.Data.DataSet();

            // Fill adds one DataTable per result set, in the order the procedure returns them, so
            // the table indexes below depend on that order.
            da.Fill(ds);

            // Only the table count is checked. An empty header table would still make Rows[0]
            // throw, so the procedure must return one header row.
            if (ds.Tables.Count < 2)
                return new NullReceiptModifier();

            // Convert.ToInt16 throws OverflowException for piece counts above 32767, and every
            // Convert call here throws on DBNull, so all header columns must be filled.
            MixMatchDiscount discount = new MixMatchDiscount(id,
                                                             Convert.ToDateTime(ds.Tables[0].Rows[0]["DatumVaznostiOd"]),
                                                             Convert.ToDateTime(ds.Tables[0].Rows[0]["DatumVaznostiDo"]),
                                                             Convert.ToInt16(ds.Tables[0].Rows[0]["BrojKomadaZaKojiVazi"]),
                                                             Convert.ToDecimal(ds.Tables[0].Rows[0]["ProcenatPopustaNaBrojKomada"]),
                                                             user.Point.Sector.DiscountNonFiscalReceipt,
                                                             user.Point.Sector.Unit.CurrencyDisplayShortName);

            // Each row of the second table adds one item id to the set the mix-and-match
            // percentage applies to.
            foreach (System.Data.DataRow dr in ds.Tables[1].Rows)
            {
                discount.TradeItems.Add(new TradeItem(Convert.ToInt32(dr["fk_Artikal"])));
            }

            // The host is passed in so the modifier can call back into it while working on a
            // receipt.
            return new MixMatchReceiptModifier(discount, configuration, this);

        }

        /// <summary>
        /// Builds a points-based coupon discount from up to five result tables. These are the
        /// header (0), loyalty series (1), item groups (2), items (3) and an optional list of
        /// loyalty club cards (4).
        /// </summary>
        private IReceiptModifier GetCouponReceiptModifier(int id)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting CouponReceiptModifier for discountId {0}.", id);
            }

            SqlCommand cmd = new SqlCommand("sp_PosGetAkcijaKupon23", connection)
            {
                CommandType = System.Data.CommandType.StoredProcedure,
                CommandTimeout = 60,
            };
            cmd.Parameters.Add("@sifra_preduzeca", System.Data.SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@Fk_Akcije", System.Data.SqlDbType.Int).Value = id;
            cmd.Parameters.Add("@Jezik_id", System.Data.SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;
            cmd.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

            SqlDataAdapter da = new SqlDataAdapter(cmd);

            System.Data.DataSet ds = new System.Data.DataSet();

            da.Fill(ds);

            // Four tables are required. The fifth is read later inside a try block and may be
            // absent.
            if (ds.Tables.Count < 4)
                return new NullReceiptModifier();

            CouponDiscount discount = new CouponDiscount();

            discount.IdDiscount = id;
            // These are direct unboxing casts, not conversions, so the column must come back as
            // exactly decimal. An int column or a DBNull value throws InvalidCastException.
            discount.AmountRange.Minimum = (decimal)ds.Tables[0].Rows[0]["IznosOd"];
            discount.AmountRange.Maximum = (decimal)ds.Tables[0].Rows[0]["IznosDo"];
            discount.PointValue = (decimal)ds.Tables[0].Rows[0]["VrednostBoda"];

            // MaximumPoints is only assigned for a non-null column and otherwise keeps whatever
            // CouponDiscount starts with. The value must be unboxed as short (smallint) before
            // widening to int.
            if (ds.Tables[0].Rows[0]["MaxBrojBodovaPoRacunu"] != DBNull.Value)
            {
                discount.MaximumPoints = (int)((short)ds.Tables[0].Rows[0]["MaxBrojBodovaPoRacunu"]);
            }

            discount.OnCountPrintSlip = (short)ds.Tables[0].Rows[0]["BrojStampeSlipa"];
            discount.Text = ds.Tables[0].Rows[0]["PorukaOsnovna"].ToString();
            discount.ShowOnScreen = (bool)ds.Tables[0].Rows[0]["DaLiPrikazNaEkranu"];
            discount.Print = (bool)ds.Tables[0].Rows[0]["DaLiStampaSlip"];
            // Barcode recording is always off on self-checkout (JE_SCO true), whatever the column
            // says.
            discount.RecordItems = !Albeno.Pos.SCO.Configuration.JE_SCO && (bool)ds.Tables[0].Rows[0]["DaLiSeEvidentirajuBarkodovi"];
            // Both the point setting and the column must be true. For example, a point that issues
            // loyalty coupons combined with a column value of false yields false.
            discount.IssueCoupon = User.Point.IssueLoyaltyCoupon && (bool)ds.Tables[0].Rows[0]["DaLiSeIzdajePoklonBon"];
            // Unlike IssueCoupon, this flag comes from the point configuration alone, with no
            // column from the procedure.
            discount.IssueMultipleCoupons = User.Point.IssueMultipleLoyaltyCoupons;
            discount.ShowMainTextOnlyIfGainedPoints = (bool)ds.Tables[0].Rows[0]["VrednosBodaJePrag"];
            discount.LoyaltyConditioned = (bool)ds.Tables[0].Rows[0]["SamoZaLoyaltyKupca"];

            // A missing column throws ArgumentException and a DBNull value throws
            // InvalidCastException. Either falls back to false, so older procedure versions
            // without the column still load.
            try
            {
                discount.ItemGroupByValue = (bool)ds.Tables[0].Rows[0]["DaLiArtikli"];
            }
            catch
            {
                discount.ItemGroupByValue = false;
            }

            // The description is optional in the same way. If reading the column fails, it becomes
            // an empty string.
            try
            {
                discount.Description = ds.Tables[0].Rows[0]["OpisAkcije"].ToString();
            }
            catch
            {
                discount.Description = string.Empty;
            }


            // PrintingCode is true only when TipPromoPoruke is a smallint equal to 0. For example,
            // 0 gives true, while 1, DBNull, a missing column or a non-short value all give false.
            try
            {
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["TipPromoPoruke"]))
                {
                    discount.PrintingCode = (short)ds.Tables[0].Rows[0]["TipPromoPoruke"] == 0 ? true : false;

                }
                else
                {
                    discount.PrintingCode = false;
                }
            }
            catch
            {
                discount.PrintingCode = false;
            }


            // Every row of the second table adds one series string. An empty table leaves
            // LoyaltySeries as CouponDiscount initialised it.
            foreach (System.Data.DataRow dr in ds.Tables[1].Rows)
            {
                discount.LoyaltySeries.Add(dr["Serija"].ToString());
            }

            CouponDiscountAdditionalTradeItem tradeItem;
            CouponDiscountAdditionalTradeItemGroup tradeItemGroup;
            CouponDiscountAdditionalTradeItem tradeItemGroupItem;
            CouponDiscountAdditionalTradeItemGroup tradeItemGroupItemGroup;

            // The short is cast straight to the enum, so any stored value is accepted, including
            // values that match no declared member.
            AdditionalConditionType type = (AdditionalConditionType)((short)ds.Tables[0].Rows[0]["NivoPrimene"]);

            // With Unknown, AdditionalCondition is not assigned here and tables 2 and 3 are not
            // read at all.
            if (type != AdditionalConditionType.Unknown)
            {
                // The four header fields below are read without a fallback, so once a condition
                // type is set they must be present and non-null.
                discount.AdditionalCondition = new CouponDiscountAdditionalCondition();
                discount.AdditionalCondition.Type = type;
                discount.AdditionalCondition.MandatoryCondition = (bool)ds.Tables[0].Rows[0]["DodatniUslovNeophodan"];
                discount.AdditionalCondition.MinimalAmount = (decimal)ds.Tables[0].Rows[0]["MinimalniIznosZaDodatneUslove"];
                discount.AdditionalCondition.Text = ds.Tables[0].Rows[0]["PorukaDodatna"].ToString();

                // This is an optional column. If it is missing or null, amount-only control is
                // off.
                try
                {
                    discount.AdditionalCondition.AmountValueControlOnly = (bool)ds.Tables[0].Rows[0]["SamoVrednosnaKontrola"];
                }
                catch
                {
                    discount.AdditionalCondition.AmountValueControlOnly = false;
                }

                // For a per-item condition only table 3 is read, and its group column is ignored.
                // Table 2 is consulted only for group conditions.
                if (type == AdditionalConditionType.TradeItem)
                {
                    foreach (System.Data.DataRow dr in ds.Tables[3].Rows)
                    {
                        tradeItem = new CouponDiscountAdditionalTradeItem();
                        tradeItem.Id = (int)dr["fk_Artikal"];
                        // The value is unboxed as int first and then widened, so the column must
                        // be an int. For example, a stored 3 becomes 3m.
                        tradeItem.MinimalQuantity = (decimal)(int)dr["BrojKomadaUslov"];
                        tradeItem.PointCount = (int)dr["BrojBodovaDobitak"];

                        discount.AdditionalCondition.TradeItems.Add(tradeItem);
                    }
                }
                else if (type == AdditionalConditionType.TradeItemGroup)
                {
                    // Groups must be loaded before the item loop below, because Find looks up the
                    // item's parent group among the groups added here.
                    foreach (System.Data.DataRow dr in ds.Tables[2].Rows)
                    {
                        tradeItemGroup = new CouponDiscountAdditionalTradeItemGroup();
                        tradeItemGroup.Id = (int)dr["fk_RobnaGrupa"];
                        tradeItemGroup.MinimalQuantity = (int)dr["BrojKomadaUslov"];
                        tradeItemGroup.PointCount = (int)dr["BrojBodovaDobitak"];

                        discount.AdditionalCondition.TradeItemGroups.Add(tradeItemGroup);
                    }

                    // Each item row is attached to its group by fk_RobnaGrupa. Items are kept only
                    // inside groups, not in AdditionalCondition.TradeItems.
                    foreach (System.Data.DataRow dr in ds.Tables[3].Rows)
                    {
                        tradeItemGroupItem = new CouponDiscountAdditionalTradeItem();
                        tradeItemGroupItem.Id = (int)dr["fk_Artikal"];
                        tradeItemGroupItem.MinimalQuantity = (decimal)(int)dr["BrojKomadaUslov"];
                        tradeItemGroupItem.PointCount = (int)dr["BrojBodovaDobitak"];

                        // An item whose group is not in table 2 is dropped silently. For example,
                        // an item with group 7 is dropped when table 2 lists only groups 5 and 9.
                        // When groups repeat, the first match wins.
                        tradeItemGroupItemGroup = Find(discount.AdditionalCondition.TradeItemGroups, (int)dr["fk_RobnaGrupa"]);

                        if (tradeItemGroupItemGroup != null)
                        {
                            tradeItemGroupItemGroup.TradeItems.Add(tradeItemGroupItem);
                        }
                    }

                }
            }


            // The fifth table is optional. Indexing a missing table throws, and the empty catch
            // leaves the card list as it was.
            try
            {
                foreach (System.Data.DataRow dr in ds.Tables[4].Rows)
                {
                    discount.LoyaltyClubCards.Add(dr["CardClub"].ToString());
                }
            }
            catch
            {
            }
            // The coupon modifier shares the host's loyalty comparator and point-items extension,
            // and receives the host itself.
            return new CouponReceiptModifier(discount, loyaltyComparator, pointItemsExtension, this);
        }

        /// <summary>
        /// Loads only the promo-message part of a coupon action: the text, slip print count,
        /// on-screen flag and message type. It wraps them in a modifier that shows or prints the
        /// message.
        /// </summary>
        private IReceiptModifier GetCouponPromoMessageOnScreenReceiptModifier(int id)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting CouponReceiptModifier for discountId {0}.", id);
            }

            SqlCommand cmd = new SqlCommand("sp_PosGetAkcijaKuponPromoPoruka33", connection)
            {
                CommandType = System.Data.CommandType.StoredProcedure,
                CommandTimeout = 60,
            };
            cmd.Parameters.Add("@sifra_preduzeca", System.Data.SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@Fk_Akcije", System.Data.SqlDbType.Int).Value = id;
            cmd.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

            SqlDataAdapter da = new SqlDataAdapter(cmd);

            System.Data.DataSet ds = new System.Data.DataSet();

            da.Fill(ds);

            // One result table is enough. Its first row must exist and carry every column read
            // below.
            if (ds.Tables.Count < 1)
                return new NullReceiptModifier();

            PromoMessageOnScreen promoMessageOnScreen = new PromoMessageOnScreen();
            promoMessageOnScreen.Text = ds.Tables[0].Rows[0]["PorukaOsnovna"].ToString();
            promoMessageOnScreen.OnCountPrintSlip = (short)ds.Tables[0].Rows[0]["BrojStampeSlipa"];
            promoMessageOnScreen.ShowOnScreen = (bool)ds.Tables[0].Rows[0]["DaLiPrikazNaEkranu"];
            // TipPromoPoruke must be a smallint. It is cast straight to the enum without a range
            // check.
            promoMessageOnScreen.TypePromoMessage = (PromoMessageOnScreenType)((short)ds.Tables[0].Rows[0]["TipPromoPoruke"]);
            promoMessageOnScreen.IdDiscount = id;

            // The discount id is given to the modifier both inside the message object and as a
            // separate argument.
            return new PromoMessageOnScreenReceiptModifier(promoMessageOnScreen, id);
        }

        /// <summary>
        /// Linear search that returns the first group with a matching id, or null when none matches
        /// or the sequence is empty.
        /// </summary>
        private CouponDiscountAdditionalTradeItemGroup Find(System.Collections.Generic.IEnumerable<CouponDiscountAdditionalTradeItemGroup> groups, int id)
        {
            foreach (CouponDiscountAdditionalTradeItemGroup group in groups)
            {
                if (group.Id == id)
                {
                    return group;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a coupon discount with one fixed coupon value for a group of items. The receipts
        /// collection is passed through unchanged to the modifier.
        /// </summary>
        private IReceiptModifier GetCouponsTradeItemsGroupReceiptModifier(Receipts receipts, int id)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting CouponsTradeItemsGroupReceiptModifier for discountId {0}.", id);
            }

            SqlCommand cmd = new SqlCommand("sp_PosGetAkcijaVrednostKuponaGrupa", connection)
            {
                CommandType = System.Data.CommandType.StoredProcedure,
                CommandTimeout = 60,
            };
            cmd.Parameters.Add("@sifra_preduzeca", System.Data.SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@Fk_Akcije", System.Data.SqlDbType.Int).Value = id;
            cmd.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

            SqlDataAdapter da = new SqlDataAdapter(cmd);

            System.Data.DataSet ds = new System.Data.DataSet();

            da.Fill(ds);

            if (ds.Tables.Count < 2)
                return new NullReceiptModifier();

            // Table 0 gives the coupon value and description, and table 1 the item ids it covers.
            // The second table is required even though it may be empty.
            CouponsTradeItemsGroupDiscount discount =
                new CouponsTradeItemsGroupDiscount(
                    Convert.ToDecimal(ds.Tables[0].Rows[0]["VrednostKupona"]),
                    ds.Tables[0].Rows[0]["Opis"].ToString());

            foreach (System.Data.DataRow dr in ds.Tables[1].Rows)
            {
                discount.TradeItems.Add(new TradeItem(Convert.ToInt32(dr["fk_Artikal"])));
            }

            // Only this modifier receives the receipts collection. It gets no reference to the
            // host.
            return new CouponsTradeItemsGroupReceiptModifier(receipts, discount);
        }

        /// <summary>
        /// Builds a coupon discount in which each listed item carries its own coupon coefficient,
        /// rather than one value for the whole group.
        /// </summary>
        private IReceiptModifier GetCouponsSingleTradeItemReceiptModifier(int id)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting GetCouponsSingleTradeItemReceiptModifier for discountId {0}.", id);
            }

            SqlCommand cmd = new SqlCommand("sp_PosGetAkcijaKoeficijentKuponaGrupa", connection)
            {
                CommandType = System.Data.CommandType.StoredProcedure,
                CommandTimeout = 60,
            };
            cmd.Parameters.Add("@sifra_preduzeca", System.Data.SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@Fk_Akcije", System.Data.SqlDbType.Int).Value = id;
            cmd.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

            SqlDataAdapter da = new SqlDataAdapter(cmd);

            System.Data.DataSet ds = new System.Data.DataSet();

            da.Fill(ds);

            if (ds.Tables.Count < 2)
                return new NullReceiptModifier();

            CouponsSingleTradeItemDiscount discount =
                new CouponsSingleTradeItemDiscount(ds.Tables[0].Rows[0]["Opis"].ToString());

            foreach (System.Data.DataRow dr in ds.Tables[1].Rows)
            {
                TradeItem tradeItem = new TradeItem(Convert.ToInt32(dr["fk_Artikal"]));
                // The per-item coefficient is stored in CouponValue. Convert.ToDecimal throws if
                // the column is DBNull.
                tradeItem.CouponValue = Convert.ToDecimal(dr["KoeficijentKupona"]);
                discount.TradeItems.Add(tradeItem);
            }

            return new CouponsSingleTradeItemReceiptModifier(discount);
        }

        /// <summary>
        /// Builds a coupon discount for the whole bill from a single header row holding the coupon
        /// value and a description. No item tables are read.
        /// </summary>
        private IReceiptModifier GetCouponsDraftReceiptModifier(int id)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting CouponsDraftReceiptModifier for discountId {0}.", id);
            }

            SqlCommand cmd = new SqlCommand("sp_PosGetAkcijaVrednostKuponaRacun", connection)
            {
                CommandType = System.Data.CommandType.StoredProcedure,
                CommandTimeout = 60,
            };
            cmd.Parameters.Add("@sifra_preduzeca", System.Data.SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@Fk_Akcije", System.Data.SqlDbType.Int).Value = id;
            cmd.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

            SqlDataAdapter da = new SqlDataAdapter(cmd);

            System.Data.DataSet ds = new System.Data.DataSet();

            da.Fill(ds);

            // Only the first table is needed. Its first row must exist, or the Rows[0] indexer
            // throws.
            if (ds.Tables.Count < 1)
                return new NullReceiptModifier();

            CouponsDraftDiscount discount =
                new CouponsDraftDiscount(
                    Convert.ToDecimal(ds.Tables[0].Rows[0]["VrednostKupona"]),
                                        ds.Tables[0].Rows[0]["Opis"].ToString());
            
            return new CouponsDraftReceiptModifier(discount);
        }

        /// <summary>
        /// Builds a loyalty payment scheme from rows of the second result table. Each row gives a
        /// payment code, a point value and a minimum payment amount.
        /// </summary>
        private IReceiptModifier GetLoyaltyDraftReceiptModifier(int id)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting LoyaltyDraftReceiptModifier for discountId {0}.", id);
            }

            SqlCommand cmd = new SqlCommand("sp_PosGetAkcijaLoyaltyShemaPlacanja", connection)
            {
                CommandType = System.Data.CommandType.StoredProcedure,
                CommandTimeout = 60,
            };
            cmd.Parameters.Add("@sifra_preduzeca", System.Data.SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@Fk_Akcije", System.Data.SqlDbType.Int).Value = id;
            cmd.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

            SqlDataAdapter da = new SqlDataAdapter(cmd);

            System.Data.DataSet ds = new System.Data.DataSet();

            da.Fill(ds);

            // Two tables are required, but only table 1 is read. The header table is not used
            // here.
            if (ds.Tables.Count < 2)
                return new NullReceiptModifier();

            LoyaltyDraftDiscount discount = new LoyaltyDraftDiscount();

            foreach (System.Data.DataRow dr in ds.Tables[1].Rows)
            {
                // The second constructor argument is always an empty string. Point value and
                // minimum amount must be non-null, or Convert throws.
                discount.PaymentMethods.Add(new LoyaltyPaymentMethod(dr["SifraPlacanja"].ToString(), string.Empty, Convert.ToDecimal(dr["VrednostBoda"]), Convert.ToDecimal(dr["MinimalniIznosPlacanja"])));
            }

            return new LoyaltyDraftReceiptModifier(discount, this);
        }

        /// <summary>
        /// Builds a loyalty discount in which each item earns a number of points once a quantity is
        /// reached, scaled by a per-item factor.
        /// </summary>
        private IReceiptModifier GetLoyaltySingleTradeItemReceiptModifier(int id)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting LoyaltyTradeItemsReceiptModifier for discountId {0}.", id);
            }

            SqlCommand cmd = new SqlCommand("sp_PosGetAkcijaLoyaltyArtikalBod", connection)
            {
                CommandType = System.Data.CommandType.StoredProcedure,
                CommandTimeout = 60,
            };
            cmd.Parameters.Add("@sifra_preduzeca", System.Data.SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@Fk_Akcije", System.Data.SqlDbType.Int).Value = id;
            cmd.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

            SqlDataAdapter da = new SqlDataAdapter(cmd);

            System.Data.DataSet ds = new System.Data.DataSet();

            da.Fill(ds);

            if (ds.Tables.Count < 2)
                return new NullReceiptModifier();

            LoyaltyTradeItemsDiscount discount = new LoyaltyTradeItemsDiscount();

            foreach (System.Data.DataRow dr in ds.Tables[1].Rows)
            {
                // Each row maps as follows: KolicinaZaKojuVazi goes to Minimum, BrojBodova to
                // CouponValue and Faktor to Factor. The factor goes through SCO.Converter rather
                // than Convert.
                discount.TradeItems.Add(
                    CreateTradeItem(
                            Convert.ToInt32(dr["fk_Artikal"]), 
                            Convert.ToDecimal(dr["KolicinaZaKojuVazi"]), 
                            Convert.ToDecimal(dr["BrojBodova"]),
                            SCO.Converter.Convert2Decimal(dr["Faktor"])));
            }

            return new LoyaltyTradeItemsReceiptModifier(discount);
        }

        /// <summary>
        /// Helper that sets the quantity threshold, coupon value and factor on a new TradeItem with
        /// an object initializer.
        /// </summary>
        private TradeItem CreateTradeItem(int id, decimal minimum, decimal couponValue, decimal factor)
        {
            return new TradeItem(id) { Minimum = minimum, CouponValue = couponValue, Factor = factor };
        }

        /// <summary>
        /// Builds a bill discount: a percentage within a bill amount range, an optional extra slip,
        /// manual or automatic application, and item, exception, series and card lists.
        /// </summary>
        private IReceiptModifier GetBillDiscountReceiptModifier(int id, NonFiscalReceiptConfiguration configuration)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting BillDiscountReceiptModifier for discountId {0}.", id);
            }

            SqlCommand cmd = new SqlCommand("sp_PosGetAkcijaPopustNaRacun", connection)
            {
                CommandType = System.Data.CommandType.StoredProcedure,
                CommandTimeout = 60,
            };
            cmd.Parameters.Add("@sifra_preduzeca", System.Data.SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@Fk_Akcije", System.Data.SqlDbType.Int).Value = id;
            // Unlike the other procedures, this one is also scoped by the sector id of the current
            // point.
            cmd.Parameters.Add("@FK_Orgjed", System.Data.SqlDbType.Int).Value = User.Point.Sector.Ptr;
            cmd.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

            SqlDataAdapter da = new SqlDataAdapter(cmd);

            System.Data.DataSet ds = new System.Data.DataSet();

            da.Fill(ds);

            // Three tables are checked. The code then reads tables 0 to 3 directly, and table 4
            // only inside a try block.
            if (ds.Tables.Count < 3)
                return new NullReceiptModifier();

            // The slip flag, limit and message come from the header. Whether the slip can be
            // previewed comes from the point's static configuration.
            BillDiscountAdditionalSlip additionalSlipInfo = new BillDiscountAdditionalSlip(Convert.ToBoolean(ds.Tables[0].Rows[0]["DaliStampaSlip"]),
                        Convert.ToDecimal(ds.Tables[0].Rows[0]["LimitRacuna"]),
                        ds.Tables[0].Rows[0]["Poruka"].ToString(),
                        user.Point.StaticItems.GetBoolean(StaticItemType.EnableAdditionalSlipPreview));

            // Every Convert call throws on DBNull. StampaPorukeNaEkranu is a direct unboxing cast,
            // so it must be a non-null bit column.
            BillDiscountDiscount discount = new BillDiscountDiscount(id,
                        Convert.ToDecimal(ds.Tables[0].Rows[0]["MinIznosRacuna"]),
                        Convert.ToDecimal(ds.Tables[0].Rows[0]["MaksIznosRacuna"]),
                        Convert.ToDecimal(ds.Tables[0].Rows[0]["ProcenatPopusta"]),
                        user.Point.Sector.DiscountNonFiscalReceipt,
                        user.Point.Sector.Unit.CurrencyDisplayShortName,
                        (bool)ds.Tables[0].Rows[0]["StampaPorukeNaEkranu"],
                        additionalSlipInfo);

            // The three flags below each change a setting only in one direction. When a flag does
            // not apply, the value the BillDiscountDiscount constructor set is kept.
            if (Convert.ToBoolean(ds.Tables[0].Rows[0]["DaLiRucnaPrimena"]))
            {
                discount.Application = ApplicationType.Manual;
            }

            // If the discount does not cover the full bill amount, it is applied per item instead
            // of to the bill total.
            if (!Convert.ToBoolean(ds.Tables[0].Rows[0]["DaLiPopustNaCeoIznosRacuna"]))
            {
                discount.ApplyTo = DiscountApplicationType.Item;
            }

            // If the discount does not hold for all items, it is limited to the items listed in
            // table 1.
            if (!Convert.ToBoolean(ds.Tables[0].Rows[0]["VaziZaSveArtikle"]))
            {
                discount.ApplyToItems = ApplicationBehaviorType.Specified;
            }

            discount.LoyaltyConditioned = Convert.ToBoolean(ds.Tables[0].Rows[0]["SamoZaLoyaltyKupca"]);

            // Table 1 holds the included item ids and table 2 the excluded ones. Both are stored
            // as plain ints, not TradeItem objects.
            foreach (System.Data.DataRow dr in ds.Tables[1].Rows)
            {
                discount.TradeItems.Add(Convert.ToInt32(dr["fk_Artikal"]));
            }

            foreach (System.Data.DataRow dr in ds.Tables[2].Rows)
            {
                discount.TradeItemExceptions.Add(Convert.ToInt32(dr["fk_Artikal"]));
            }

            foreach (System.Data.DataRow dr in ds.Tables[3].Rows)
            {
                discount.LoyaltySeries.Add(dr["Serija"].ToString());
            }

            // The optional fifth table of club cards is handled as in the coupon getter. A missing
            // table leaves the list unchanged.
            try
            {
                foreach (System.Data.DataRow dr in ds.Tables[4].Rows)
                {
                    discount.LoyaltyClubCards.Add(dr["CardClub"].ToString());
                }
            }
            catch
            {
            }

            // This modifier receives the comparator, the manual discount performer, the non-fiscal
            // receipt configuration and the host.
            return new BillDiscountReceiptModifier(discount,
                                            loyaltyComparator,
                                            manualBillDiscountPerformer,
                                            configuration,
                                            this);
        }

        /// <summary>
        /// Builds a conditioned-sale discount. Buying the listed condition items in given
        /// quantities earns a discount, as an amount or a percentage, on a target item and
        /// quantity.
        /// </summary>
        private IReceiptModifier GetConditionedDiscountReceiptModifier(int id)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting ConditionedDiscountReceiptModifier for discountId {0}.", id);
            }

            // This check runs before any database call. If the sector does not accumulate receipt
            // items, or if a Kpos2 instance is present, no query is made and a null modifier comes
            // back.
            if (!User.Point.Sector.AccumulateItems || Kpos2 != null)
            {
                Logger.Log.Warn("Either POS is not configured for receipt items accumulation or POS operates in KPos2 mode. Returning NullReceiptModifier.");

                return new NullReceiptModifier();
            }

            SqlCommand cmd = new SqlCommand("sp_PosGetAkcijaUslovljenaProdaja", connection)
            {
                CommandType = System.Data.CommandType.StoredProcedure,
                CommandTimeout = 60,
            };
            cmd.Parameters.Add("@sifra_preduzeca", System.Data.SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@Fk_Akcije", System.Data.SqlDbType.Int).Value = id;
            cmd.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

            SqlDataAdapter da = new SqlDataAdapter(cmd);

            System.Data.DataSet ds = new System.Data.DataSet();

            da.Fill(ds);

            if (ds.Tables.Count < 2)
                return new NullReceiptModifier();

            // Amount is the default. Only a true DaLiProcenat switches the discount to a
            // percentage.
            ConditionedDiscountApplicationType applicationType = ConditionedDiscountApplicationType.Amount;

            if (Convert.ToBoolean(ds.Tables[0].Rows[0]["DaLiProcenat"]))
            {
                applicationType = ConditionedDiscountApplicationType.Percent;
            }

            bool loyaltyConditioned = false;

            // The loyalty-only flag is optional. Any failure to read or convert it means the
            // discount is open to all customers.
            try
            {
                loyaltyConditioned = SCO.Converter.Convert2Bool(ds.Tables[0].Rows[0]["SamoZaLoyaltyKupca"]);
            }
            catch
            {
                loyaltyConditioned = false;
            }

            // Header row 0 gives the target item, its piece count and the discount amount or
            // percentage. All of these must be non-null for Convert.
            ConditionedDiscount discount = new ConditionedDiscount(id,
                                                                    Convert.ToInt32(ds.Tables[0].Rows[0]["Fk_Artikal"]),
                                                                    Convert.ToDecimal(ds.Tables[0].Rows[0]["BrojKomadaZaKojiVazi"]),
                                                                    applicationType,
                                                                    Convert.ToDecimal(ds.Tables[0].Rows[0]["Iznos"]),
                                                                    loyaltyConditioned);
            ConditionedDiscountCondition condition;

            // Each row of table 1 adds one condition made of an item id and the quantity that must
            // be bought. An empty table adds no conditions.
            foreach (System.Data.DataRow dr in ds.Tables[1].Rows)
            {
                condition = new ConditionedDiscountCondition(Convert.ToInt32(dr["Fk_Artikal"]),
                                                            Convert.ToDecimal(dr["BrojKomadaZaKojiVazi"]));
                discount.ConditionalTradeItems.Add(condition);
            }

            // The host is passed so the modifier can call back into it when evaluating the
            // conditions on a receipt.
            return new ConditionedDiscountReceiptModifier(discount, this);


        }
    }
    

}
