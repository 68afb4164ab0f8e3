/*
 * Turns a discount campaign id into an IReceiptModifier for the receipt. Each method runs one
 * stored procedure on the shared connection, with the company id from User.Point.Sector.Unit.Ptr
 * and the campaign id, and fills a DataSet whose result sets arrive as tables in order. It maps
 * those tables into a discount model and wraps that model in a modifier class together with the
 * shared loyaltyComparator and this host. When the procedure returns too few tables, or, for every
 * method except the bill-discount one, the sector does not accumulate items or Kpos2 is set, the
 * method returns a NullReceiptModifier. The three bar-code methods that take manualDisplay also
 * append a display entry to it as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Albeno.Pos.Discounts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.Hosts
{
    internal partial class Host
    {
        /// <summary>
        /// Reads tables in fixed positions: 0 is the header row, 1 loyalty series, 2 condition
        /// groups, 3 items of those groups, 4 the quantity scale, 5 benefit groups, 6 items of
        /// those groups, and 7, if present, club cards. The order matters because tables 3 and 6
        /// attach items to groups created earlier from tables 2 and 5.
        /// </summary>
        private IReceiptModifier GetConditionedDiscountByGroup(int id, NonFiscalReceiptConfiguration configuration)
        {
            // The guard skips building the formatted message when info logging is off.
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting GetConditionedDiscountByGroup for discountId {0}.", id);
            }

            // Both conditions are checked before any database call, so an unsuitable POS costs no
            // round trip.
            if (!User.Point.Sector.AccumulateItems || Kpos2 != null)
            {
                Logger.Log.Warn("Either POS is not configured for receipt items accumulation or POS operates in KPos2 mode. Returning NullReceiptModifier.");

                return new NullReceiptModifier();
            }

            #region Command

            var command = new SqlCommand("sp_PosGetAkcijaUslovljenaProdajaGrupa", connection);
            command.CommandType = CommandType.StoredProcedure;
            // The timeout is in seconds and applies to the whole procedure call.
            command.CommandTimeout = 60;

            command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            command.Parameters.Add("@Fk_Akcije", SqlDbType.Int).Value = id;

            command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

            #endregion Command

            // Fill opens and closes the connection itself if it is closed, and adds one DataTable
            // per result set, in the order the procedure returns them.
            var adapter = new SqlDataAdapter(command);
            var ds = new DataSet();
            adapter.Fill(ds);

            // This guarantees that tables 0 to 6 exist. Table 0 must still hold at least one row,
            // or Rows[0] below throws.
            if (ds.Tables.Count < 7)
                return new NullReceiptModifier();

            var d = new ConditionedDiscountByGroups();

            d.Id = id;
            // Direct unboxing casts such as (decimal) and (int) need the column to carry exactly
            // that CLR type; a DBNull or a different numeric type throws InvalidCastException,
            // unlike the Convert calls used in the other methods.
            d.MinimalAmount = (decimal) ds.Tables[0].Rows[0]["MinimalniIznosRacuna"];

            // The TipDobitka integer is cast to the enum as is; a value with no matching member
            // still casts and falls to the default case of the switch below.
            d.Application =
                (ConditionedDiscountByGroupsApplicationType) ds.Tables[0].Rows[0]["TipDobitka"];

            d.Percent = (decimal) ds.Tables[0].Rows[0]["ProcenatPopusta"];
            d.LoyaltyConditioned= (bool)ds.Tables[0].Rows[0]["Samo_za_loyalty_kupca"];
            foreach (DataRow dr in ds.Tables[1].Rows)
            {
                d.LoyaltySeries.Add(dr["Serija"].ToString());
            }

            foreach (DataRow dr in ds.Tables[2].Rows)
            {
                var cg = new ConditionedDiscountGroup();

                // Each condition group keeps the quantity that its items must reach. Items are
                // attached from table 3 by matching this Id.
                cg.Id = (int) dr["fk_GrupaUslov"];
                cg.Quantity = (int) dr["Kolicina"];
                d.Conditions.Add(cg);
            }

            foreach (DataRow dr in ds.Tables[3].Rows)
            {
                var td = new ConditionedDiscountTradeItem();
                td.Id = (int) dr["Fk_Artikal"];

                // GetGroup returns null when no group from table 2 has the row's fk_GrupaUslov, so
                // every row here must reference a group that is already loaded.
                GetGroup(d.Conditions, (int) dr["fk_GrupaUslov"]).TradeItems.Add(td);
            }

            foreach (DataRow dr in ds.Tables[4].Rows)
            {
                var sc = new ConditionedDiscountScaleItem();
                // Each scale row holds a quantity band from KolicinaOd to KolicinaDo together with
                // its own percent; the rows are kept in the order the procedure returns them.
                sc.MiminalQuantity = (int) dr["KolicinaOd"];
                sc.MaximalQuantity = (int) dr["KolicinaDo"];
                sc.Percent = (decimal) dr["ProcenatPopusta"];
                d.Scale.Add(sc);
            }

            foreach (DataRow dr in ds.Tables[5].Rows)
            {
                var cg = new ConditionedDiscountApplicationGroup();

                cg.Id = (int) dr["fk_GrupaDobitak"];
                cg.Quantity = (int) dr["Kolicina"];
                // TipPrimene decides how Iznos is applied to the benefit group, through the
                // ValueApplicationType enum cast.
                cg.ValueApplication = (ValueApplicationType) dr["TipPrimene"];
                cg.DiscountValue = (decimal) dr["Iznos"];
                d.Applications.Add(cg);
            }

            foreach (DataRow dr in ds.Tables[6].Rows)
            {
                var td = new ConditionedDiscountTradeItem();
                td.Id = (int) dr["Fk_Artikal"];

                // Benefit items are matched against d.Applications by fk_GrupaDobitak, in the same
                // way condition items were matched against d.Conditions.
                GetGroup(d.Applications, (int) dr["fk_GrupaDobitak"]).TradeItems.Add(td);
            }
            // ако је null, или име колоне не постоји:
            try
            {
                // When the procedure returns exactly seven tables, indexing table 7 throws. The
                // empty catch swallows that, so LoyaltyClubCards stays empty and the discount is
                // still built.
                foreach (DataRow dr in ds.Tables[7].Rows)
                {
                    d.LoyaltyClubCards.Add(dr["CardClub"].ToString());
                }
            }
            catch
            {
            }
            // Every branch passes the same arguments and differs only in the modifier class. An
            // enum value not listed here yields a NullReceiptModifier rather than an error.
            switch (d.Application)
            {
                case ConditionedDiscountByGroupsApplicationType.PercentOnCondition:

                    return new ConditionedDiscountByGroupsPercentOnConditionReceiptModifier(d, loyaltyComparator, this
                        , user.Point.Sector.DiscountNonFiscalReceipt, user.Point.Sector.Unit.CurrencyDisplayShortName, configuration);
                case ConditionedDiscountByGroupsApplicationType.ScalableOnCondition:

                    return new ConditionedDiscountByGroupsScalableOnConditionReceiptModifier(d, loyaltyComparator, this
                        , user.Point.Sector.DiscountNonFiscalReceipt, user.Point.Sector.Unit.CurrencyDisplayShortName, configuration);
                case ConditionedDiscountByGroupsApplicationType.ApplyOnApplication:

                    return new ConditionedDiscountByGroupsApplyOnApplicationReceiptModifier(d, loyaltyComparator, this
                        , user.Point.Sector.DiscountNonFiscalReceipt, user.Point.Sector.Unit.CurrencyDisplayShortName, configuration);
                case ConditionedDiscountByGroupsApplicationType.ApplyOnApplicationAllQuantity:

                    return new ConditionedDiscountByGroupsApplyOnApplicationAllQuantityReceiptModifier(d, loyaltyComparator, this
                        , user.Point.Sector.DiscountNonFiscalReceipt, user.Point.Sector.Unit.CurrencyDisplayShortName, configuration);
                case ConditionedDiscountByGroupsApplicationType.AmountValueOnCondition:

                    return new ConditionedDiscountByGroupsAmountValueReceiptModifier(d, loyaltyComparator, this
                        , user.Point.Sector.DiscountNonFiscalReceipt, user.Point.Sector.Unit.CurrencyDisplayShortName, configuration);
                case ConditionedDiscountByGroupsApplicationType.FixedPriceOnCondition:

                    return new ConditionedDiscountByGroupsFixedPriceOnConditionReceiptModifier(d, loyaltyComparator, this
                        , user.Point.Sector.DiscountNonFiscalReceipt, user.Point.Sector.Unit.CurrencyDisplayShortName, configuration);
                default:

                    return new NullReceiptModifier();
            }
        }

        /// <summary>
        /// Linear search by group id; if several groups share an id, the first one in list order
        /// wins, and null is returned when none matches.
        /// </summary>
        private ConditionedDiscountGroup GetGroup(IEnumerable<ConditionedDiscountGroup> conditions, int groupId)
        {
            foreach (var condition in conditions)
            {
                if (condition.Id == groupId)
                    return condition;
            }

            return null;
        }

        /// <summary>
        /// Builds a whole-bill discount applied by bar code. Unlike the other methods it runs
        /// regardless of item accumulation or Kpos2 mode, and it passes the sector (Ptr) and
        /// language to the procedure. Besides returning the modifier, it appends a
        /// DiscountBarCodeBillDiscount entry to manualDisplay.
        /// </summary>
        private IReceiptModifier GetBarcodeBillDiscountReceiptModifier(int id, IModifierAcceptorAssistant assistant, NonFiscalReceiptConfiguration configuration, IList<IDiscountBarCode> manualDisplay)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting BarcodeBillDiscountReceiptModifier for discountId {0}.", id);
            }

            #region Command

            var command = new SqlCommand("sp_PosGetAkcijaPopustNaRacunBarkod", connection);
            command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = 60;

            command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            command.Parameters.Add("@Fk_Akcije", SqlDbType.Int).Value = id;
            // The sector id and the language id narrow the result to this sector and supply text
            // in the unit's language.
            command.Parameters.Add("@FK_Orgjed", SqlDbType.Int).Value = User.Point.Sector.Ptr;
            command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;

            command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

            #endregion Command

            var adapter = new SqlDataAdapter(command);
            var ds = new DataSet();
            adapter.Fill(ds);

            if (ds.Tables.Count < 3)
                return new NullReceiptModifier();

            // The slip settings come from the header row: whether to print, the bill limit and the
            // message. Whether the slip can be previewed comes from the point's static items, not
            // from the campaign.
            var slip = new BillDiscountAdditionalSlip(Convert.ToBoolean(ds.Tables[0].Rows[0]["DaliStampaSlip"])
                , Convert.ToDecimal(ds.Tables[0].Rows[0]["LimitRacuna"])
                , ds.Tables[0].Rows[0]["Poruka"].ToString()
                , user.Point.StaticItems.GetBoolean(StaticItemType.EnableAdditionalSlipPreview));

            // The discount starts with an empty bar code; BillDiscountBarcode is built from this
            // empty string.
            string barCode = String.Empty;

            bool autoOnline = false;
            // OnLineAutorizacija is read in a try because the column may be absent or null; either
            // failure leaves online authorization off.
            try
            {
                autoOnline = (bool)ds.Tables[0].Rows[0]["OnLineAutorizacija"];
            }
            catch
            { autoOnline = false; }

            bool allowForRegularDiscount;
            // The same fallback applies here: a missing or null column means the discount does not
            // stack on a regular discount.
            try
            {
                allowForRegularDiscount = (bool)ds.Tables[0].Rows[0]["AllowDiscountOnRegularDiscount"];
            }
            catch
            { allowForRegularDiscount = false; }


            // ID_Akcije is passed both as the discount's text id and as the id of the online
            // bar-code object. MaxIznosRacuna becomes null when the database value is DBNull, so
            // there is no upper bill limit; otherwise it must unbox as a decimal.
            var b = new BarcodeBillDiscountDiscount(id, ds.Tables[0].Rows[0]["ID_Akcije"].ToString(), Convert.ToDecimal(ds.Tables[0].Rows[0]["MinIznosRacuna"])
                , Convert.ToBoolean(ds.Tables[0].Rows[0]["SamoZaLoyaltyKupca"]), user.Point.Sector.DiscountNonFiscalReceipt, user.Point.Sector.Unit.CurrencyDisplayShortName
                , slip, new BarCodeDiscountOnLine(new BillDiscountBarcode(barCode), autoOnline, ds.Tables[0].Rows[0]["ID_Akcije"].ToString()), allowForRegularDiscount, ds.Tables[0].Rows[0]["NazivAkcije"].ToString()
                , ds.Tables[0].Rows[0]["MaxIznosRacuna"] != Convert.DBNull ? (decimal?)ds.Tables[0].Rows[0]["MaxIznosRacuna"] : null
            );

            // When the header says the discount does not apply to all items, ApplyToItems is
            // switched to Specified and the list from table 1 limits it; otherwise the value set
            // by the constructor stays.
            if (!Convert.ToBoolean(ds.Tables[0].Rows[0]["VaziZaSveArtikle"]))
                b.ApplyToItems = ApplicationBehaviorType.Specified;

            foreach (DataRow dr in ds.Tables[1].Rows)
            {
                b.TradeItems.Add(Convert.ToInt32(dr["fk_Artikal"]));
            }

            // Items in table 2 are kept as exceptions, separate from the included items in table
            // 1.
            foreach (DataRow dr in ds.Tables[2].Rows)
            {
                b.TradeItemExceptions.Add(Convert.ToInt32(dr["fk_Artikal"]));
            }

            foreach (DataRow dr in ds.Tables[3].Rows)
            {
                b.LoyaltySeries.Add(dr["Serija"].ToString());
            }
            try
            {
                // Club cards come from an optional fifth table; if it is missing or has no
                // CardClub column, the list stays empty.
                foreach (DataRow dr in ds.Tables[4].Rows)
                {
                    b.LoyaltyClubCards.Add(dr["CardClub"].ToString());
                }
            }
            catch
            {
            }
            // The header row is cached here only for the manual display fields read below.
            var row = ds.Tables[0].Rows[0];

            bool manual = false;
            try
            {
                // AktivacijaIzborom marks a discount that the user activates by choice; it falls
                // back to false when the column is missing or null.
                manual = (bool)row["AktivacijaIzborom"];
            }
            catch
            { manual = false; }
            decimal percent = 0M;
            try
            {
                // The percent is needed only for the display entry; a missing or null column gives
                // 0.
                percent = (decimal)row["ProcenatPopusta"];
            }
            catch
            { percent = 0M; }
            // The dates are converted via their string form, so Convert.ToDateTime parses them
            // with the current culture. The entry is added whether or not manual is true, and the
            // flag is carried inside it.
            manualDisplay.Add(new DiscountBarCodeBillDiscount(b, percent, Convert.ToDateTime(row["datum_OD"].ToString())
                , Convert.ToDateTime(row["datum_DO"].ToString()), row["BarCodePopusta"].ToString(), manual));

            // Unlike the other modifiers, this one also gets the acceptor assistant and
            // discountReporter from the host.
            return new BarcodeBillDiscountReceiptModifier(b, loyaltyComparator, this, assistant,
                                                          discountReporter, configuration);
        }

        /// <summary>
        /// Loads a per-item bar-code discount: table 0 is the header, table 1 the discounted items
        /// with their bar codes, table 2 loyalty series and table 3, if present, club cards. It
        /// returns a BarcodeTradeItemReceiptModifier and appends a display entry to manualDisplay.
        /// </summary>
        private IReceiptModifier GetBarcodeTradeItemReceiptModifier(int id, IList<IDiscountBarCode> manualDisplay)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting BarcodeTradeItemReceiptModifier for discountId {0}.", id);
            }

            if (!User.Point.Sector.AccumulateItems || Kpos2 != null)
            {
                Logger.Log.Warn("Either POS is not configured for receipt items accumulation or POS operates in KPos2 mode. Returning NullReceiptModifier.");

                return new NullReceiptModifier();
            }

            #region Command

            var command = new SqlCommand("sp_PosGetAkcijaPopustArtikalBarkod", connection);
            command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = 60;

            command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            command.Parameters.Add("@Fk_Akcije", SqlDbType.Int).Value = id;

            // Language is passed so that NazivArtikla and NazivAkcije come back in the unit's
            // language.
            command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;

            command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

            #endregion Command

            var adapter = new SqlDataAdapter(command);
            var ds = new DataSet();

            adapter.Fill(ds);

            if (ds.Tables.Count < 2)
                return new NullReceiptModifier();

            bool autoOnline = false;
            try
            {
                autoOnline = (bool)ds.Tables[0].Rows[0]["OnLineAutorizacija"];
            }
            catch
            { autoOnline = false; }
            bool allowForRegularDiscount;
            try
            {
                allowForRegularDiscount = (bool)ds.Tables[0].Rows[0]["AllowDiscountOnRegularDiscount"];
            }
            catch
            { allowForRegularDiscount = false; }


            // The online object uses an empty bar code and the numeric id as text, where the
            // bill-discount method uses ID_Akcije.
            var d = new BarcodeTradeItemDiscount(id, Convert.ToDecimal(ds.Tables[0].Rows[0]["MinIznosRacuna"])
                , Convert.ToBoolean(ds.Tables[0].Rows[0]["SamoZaLoyaltyKupca"]), new BarCodeDiscountOnLine(new BillDiscountBarcode(string.Empty), autoOnline, id.ToString()), allowForRegularDiscount);

            foreach (DataRow dr in ds.Tables[1].Rows)
            {
                // Each row carries the item id, its campaign bar code, the quantity the discount
                // covers, the value, and the item name.
                var i = new BarcodeTradeItemDiscountItem(Convert.ToInt32(dr["fk_Artikal"]), dr["BarkodAkcije"].ToString()
                  , Convert.ToDecimal(dr["KolicinaZaKojuVazi"]), Convert.ToDecimal(dr["Vrednost"]), dr["NazivArtikla"].ToString());

                // Fk_St_485 is read through Convert.ToInt32 and then cast to ValueApplicationType,
                // which sets how Vrednost is applied, for example as a percent or an amount.
                i.ValueApplication = (ValueApplicationType)Convert.ToInt32(dr["Fk_St_485"]);

                d.Items.Add(i);
            }

            foreach (DataRow dr in ds.Tables[2].Rows)
            {
                d.LoyaltySeries.Add(dr["Serija"].ToString());
            }

            try
            {
                foreach (DataRow dr in ds.Tables[3].Rows)
                {
                    d.LoyaltyClubCards.Add(dr["CardClub"].ToString());
                }
            }
            catch
            {
            }
            bool manual = false;
            try
            {
                // A missing or null AktivacijaIzborom column means the discount is not manual.
                manual = (bool)ds.Tables[0].Rows[0]["AktivacijaIzborom"];
            }
            catch
            { manual = false; }

            // The display entry takes the campaign name from the header row and is added for every
            // discount this method builds.
            manualDisplay.Add(new DiscountBarCodeTradeItemDiscount(d, ds.Tables[0].Rows[0]["NazivAkcije"].ToString(), manual));

            return new BarcodeTradeItemReceiptModifier(d, loyaltyComparator, this);
        }

        /// <summary>
        /// Runs the same procedure and builds the same BarcodeTradeItemDiscount as
        /// GetBarcodeTradeItemReceiptModifier, including the entry in manualDisplay. Only the
        /// returned class differs: a BarcodeTradeItemQuantityReceiptModifier.
        /// </summary>
        private IReceiptModifier GetBarcodeTradeItemQuantityReceiptModifier(int id, IList<IDiscountBarCode> manualDisplay)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting BarcodeTradeItemReceiptModifier for discountId {0}.", id);
            }

            if (!User.Point.Sector.AccumulateItems || Kpos2 != null)
            {
                Logger.Log.Warn("Either POS is not configured for receipt items accumulation or POS operates in KPos2 mode. Returning NullReceiptModifier.");

                return new NullReceiptModifier();
            }

            #region Command

            var command = new SqlCommand("sp_PosGetAkcijaPopustArtikalBarkod", connection);
            command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = 60;

            command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            command.Parameters.Add("@Fk_Akcije", SqlDbType.Int).Value = id;

            command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;

            command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

            #endregion Command

            var adapter = new SqlDataAdapter(command);
            var ds = new DataSet();

            adapter.Fill(ds);

            if (ds.Tables.Count < 2)
                return new NullReceiptModifier();

            bool autoOnline = false;
            try
            {
                autoOnline = (bool)ds.Tables[0].Rows[0]["OnLineAutorizacija"];
            }
            catch
            { autoOnline = false; }
            bool allowForRegularDiscount;
            try
            {
                allowForRegularDiscount = (bool)ds.Tables[0].Rows[0]["AllowDiscountOnRegularDiscount"];
            }
            catch
            { allowForRegularDiscount = false; }

            // The header fields and online settings match the per-item bar-code method exactly, so
            // the two discounts differ only in how their modifiers apply them.
            var d = new BarcodeTradeItemDiscount(id, Convert.ToDecimal(ds.Tables[0].Rows[0]["MinIznosRacuna"])
                , Convert.ToBoolean(ds.Tables[0].Rows[0]["SamoZaLoyaltyKupca"]), new BarCodeDiscountOnLine(new BillDiscountBarcode(string.Empty), autoOnline, id.ToString()), allowForRegularDiscount);

            foreach (DataRow dr in ds.Tables[1].Rows)
            {
                var i = new BarcodeTradeItemDiscountItem(Convert.ToInt32(dr["fk_Artikal"]), dr["BarkodAkcije"].ToString()
                    , Convert.ToDecimal(dr["KolicinaZaKojuVazi"]), Convert.ToDecimal(dr["Vrednost"]), dr["NazivArtikla"].ToString());

                i.ValueApplication = (ValueApplicationType)Convert.ToInt32(dr["Fk_St_485"]);

                d.Items.Add(i);
            }

            foreach (DataRow dr in ds.Tables[2].Rows)
            {
                d.LoyaltySeries.Add(dr["Serija"].ToString());
            }

            try
            {
                foreach (DataRow dr in ds.Tables[3].Rows)
                {
                    d.LoyaltyClubCards.Add(dr["CardClub"].ToString());
                }
            }
            catch
            {
            }
            bool manual = false;
            try
            {
                manual = (bool)ds.Tables[0].Rows[0]["AktivacijaIzborom"];
            }
            catch
            { manual = false; }

            manualDisplay.Add(new DiscountBarCodeTradeItemDiscount(d, ds.Tables[0].Rows[0]["NazivAkcije"].ToString(), manual));

            // The quantity variant gets the same arguments as the plain bar-code modifier: the
            // discount, loyaltyComparator and this host.
            return new BarcodeTradeItemQuantityReceiptModifier(d, loyaltyComparator, this);
        }

        /// <summary>
        /// Loads an item discount without bar codes from sp_PosGetAkcijaPopustArtikalNonBarkod.
        /// Compared with the bar-code methods it sends no language, reads no online authorization,
        /// adds nothing to a display list, and passes the configuration to
        /// TradeItemReceiptModifier.
        /// </summary>
        private IReceiptModifier GetTradeItemQuantityDiscountReceiptModifier(int id, NonFiscalReceiptConfiguration configuration)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting BarcodeTradeItemReceiptModifier for discountId {0}.", id);
            }

            if (!User.Point.Sector.AccumulateItems || Kpos2 != null)
            {
                Logger.Log.Warn("Either POS is not configured for receipt items accumulation or POS operates in KPos2 mode. Returning NullReceiptModifier.");

                return new NullReceiptModifier();
            }

            #region Command

            var command = new SqlCommand("sp_PosGetAkcijaPopustArtikalNonBarkod", connection);
            command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = 60;

            command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            command.Parameters.Add("@Fk_Akcije", SqlDbType.Int).Value = id;

            command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

            #endregion Command

            var adapter = new SqlDataAdapter(command);
            var ds = new DataSet();

            adapter.Fill(ds);

            if (ds.Tables.Count < 2)
                return new NullReceiptModifier();

            bool allowForRegularDiscount;
            try
            {
                allowForRegularDiscount = (bool)ds.Tables[0].Rows[0]["AllowDiscountOnRegularDiscount"];
            }
            catch
            { allowForRegularDiscount = false; }

            // Only the minimum bill amount, the loyalty-only flag and the stacking flag come from
            // the header; no campaign name is read.
            var d = new TradeItemDiscount(id, Convert.ToDecimal(ds.Tables[0].Rows[0]["MinIznosRacuna"])
                , Convert.ToBoolean(ds.Tables[0].Rows[0]["SamoZaLoyaltyKupca"]), allowForRegularDiscount);

            foreach (DataRow dr in ds.Tables[1].Rows)
            {
                // Items carry no bar code or name, only item id, covered quantity and value.
                var i = new TradeItemDiscountItem(Convert.ToInt32(dr["fk_Artikal"])
                    , Convert.ToDecimal(dr["KolicinaZaKojuVazi"]), Convert.ToDecimal(dr["Vrednost"]));

                i.ValueApplication = (ValueApplicationType)Convert.ToInt32(dr["Fk_St_485"]);

                d.Items.Add(i);
            }

            foreach (DataRow dr in ds.Tables[2].Rows)
            {
                d.LoyaltySeries.Add(dr["Serija"].ToString());
            }

            try
            {
                foreach (DataRow dr in ds.Tables[3].Rows)
                {
                    d.LoyaltyClubCards.Add(dr["CardClub"].ToString());
                }
            }
            catch
            {
            }
            // The configuration is handed on to the modifier, as in the conditioned and choice
            // methods.
            return new TradeItemReceiptModifier(d, loyaltyComparator, this, configuration);
        }

        /// <summary>
        /// Loads a bar-code discount where the customer chooses items, from
        /// sp_PosGetAkcijaPopustArtikalBarkodIzbor. The header supplies the campaign text id,
        /// minimum bill amount, loyalty-only flag and maximum item price; the sector adds
        /// ExplicitBarcodeTradeItemChoice and the receipt settings. The returned modifier also
        /// receives the receipts object.
        /// </summary>
        private IReceiptModifier GetBarcodeTradeItemChoiceReceiptModifier(int id, Receipts receipts, NonFiscalReceiptConfiguration configuration)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting BarcodeTradeItemChoiceReceiptModifier for discountId {0}.", id);
            }

            if (!User.Point.Sector.AccumulateItems || Kpos2 != null)
            {
                Logger.Log.Warn("Either POS is not configured for receipt items accumulation or POS operates in KPos2 mode. Returning NullReceiptModifier.");

                return new NullReceiptModifier();
            }

            #region Command

            var command = new SqlCommand("sp_PosGetAkcijaPopustArtikalBarkodIzbor", connection);
            command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = 60;

            command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            command.Parameters.Add("@Fk_Akcije", SqlDbType.Int).Value = id;

            command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

            #endregion Command

            var adapter = new SqlDataAdapter(command);
            var ds = new DataSet();
            adapter.Fill(ds);

            if (ds.Tables.Count < 3)
                return new NullReceiptModifier();

            // As in the bill discount, the online bar-code object starts with an empty bar code.
            string barCode = string.Empty;

            bool autoOnline = false;
            try
            {
                autoOnline = (bool)ds.Tables[0].Rows[0]["OnLineAutorizacija"];
            }
            catch
            { autoOnline = false; }
            bool allowForRegularDiscount;
            try
            {
                allowForRegularDiscount = (bool)ds.Tables[0].Rows[0]["AllowDiscountOnRegularDiscount"];
            }
            catch
            { allowForRegularDiscount = false; }

            // MaksCenaArtikla is converted with Convert.ToDecimal and passed with the sector's
            // ExplicitBarcodeTradeItemChoice setting. The campaign text id ID_Akcije is used
            // twice, as in the bill discount.
            var d = new BarcodeTradeItemChoiceDiscount(id, ds.Tables[0].Rows[0]["ID_Akcije"].ToString()
                , Convert.ToDecimal(ds.Tables[0].Rows[0]["MinIznosRacuna"])
                , Convert.ToBoolean(ds.Tables[0].Rows[0]["SamoZaLoyaltyKupca"])
                , Convert.ToDecimal(ds.Tables[0].Rows[0]["MaksCenaArtikla"])
                , user.Point.Sector.ExplicitBarcodeTradeItemChoice, user.Point.Sector.DiscountNonFiscalReceipt, user.Point.Sector.Unit.CurrencyDisplayShortName
                , new BarCodeDiscountOnLine(new BillDiscountBarcode(barCode), autoOnline, ds.Tables[0].Rows[0]["ID_Akcije"].ToString()), allowForRegularDiscount
                );
            // Same rule as the bill discount: only a false VaziZaSveArtikle narrows the discount
            // to the items in table 1.
            if (!Convert.ToBoolean(ds.Tables[0].Rows[0]["VaziZaSveArtikle"]))
                d.ApplyToItems = ApplicationBehaviorType.Specified;

            foreach (DataRow dr in ds.Tables[1].Rows)
            {
                d.TradeItems.Add(Convert.ToInt32(dr["fk_Artikal"]));
            }

            foreach (DataRow dr in ds.Tables[2].Rows)
            {
                // Items in table 2 are exceptions, kept apart from the included items in table 1.
                d.TradeItemExceptions.Add(Convert.ToInt32(dr["fk_Artikal"]));
            }

            foreach (DataRow dr in ds.Tables[3].Rows)
            {
                d.LoyaltySeries.Add(dr["Serija"].ToString());
            }
            try
            {
                // Club cards are optional; a missing fifth table or CardClub column leaves the
                // list empty.
                foreach (DataRow dr in ds.Tables[4].Rows)
                {
                    d.LoyaltyClubCards.Add(dr["CardClub"].ToString());
                }
            }
            catch
            {
            }
            // The argument order differs from the other modifiers: receipts and configuration come
            // before this host.
            return new BarcodeTradeItemChoiceReceiptModifier(d, loyaltyComparator, receipts, configuration, this);
        }
    }
}
