/*
 * Loads article data from SQL Server stored procedures into POS receipt objects and reports
 * failures as Errors values. Each public lookup lazily creates and opens the shared connection
 * field from connectionString. It then builds a stored-procedure command whose company, language,
 * year and sector values come from the current User, fills a DataSet, and reads the integer return
 * value before touching any result table. The two Record overloads map the first result set onto a
 * ReceiptRecord and its ReceiptItem, and the later result sets onto cover, quantity-discount and
 * loyalty lists. GetFreeTradeItem and SetFiscalTradeItemPlu follow the same pattern for narrower
 * lookups, while ReflectKpos2 reuses a command the caller already prepared.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Runtime.Serialization.Formatters.Binary;
using Albeno.Fiscal.Common;

using Albeno.Pos.Devices;
using DayOfWeek = System.DayOfWeek;

namespace Albeno.Pos.Hosts
{
    partial class Host
    {
        /// <summary>
        /// Looks up one article through sp_posGetArtikal2 and fills record and receiptItem from the
        /// returned result sets. Returns null on success. Otherwise it returns an Errors whose Ptr
        /// holds the procedure's nonzero return value, or whose Message holds the text of an
        /// exception thrown along the way. Fields are written one after another, so a failure
        /// partway through leaves record holding whatever was already assigned. kpos decides at the
        /// end between quantity-based discounts and a single card discount.
        /// </summary>
        public Errors Record(ReceiptRecord record, ReceiptItem receiptItem, int type, int ptr, string buffer, int kpos)
        {
            // Starts at code 0. Ptr is overwritten by the procedure return value, and only Message
            // is set if an exception comes first.
            var errors = new Errors(0);

            try
            {
                // The connection is a field shared by every lookup in this class. It is created
                // once from connectionString and reopened only when its state is not Open, so
                // later calls reuse it.
                if (connection == null)
                    connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open)
                    connection.Open();


                // Fill turns the procedure's result sets into tables in order. As read below,
                // table 0 is the article row, 1 quantity discounts, 2 the cover row, 3 loyalty
                // series, 4 loyalty actions, 5 loyalty card actions and 6 club cards.
                var command = new SqlCommand("sp_posGetArtikal2", connection);
                command.CommandType = CommandType.StoredProcedure;
                // Sixty seconds instead of SqlCommand's default of 30.
                command.CommandTimeout = 60;

                // These values are read through User.Point.Sector.Unit, so User must carry a
                // complete Point, Sector and Unit chain before the call; a null link throws and is
                // reported through the outer catch.
                command.Parameters.Add("@tip", SqlDbType.Int).Value = type;
                command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
                command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;
                command.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = User.Point.Sector.Unit.Year;
                // A null buffer is sent as DBNull.Value because SqlClient treats a parameter whose
                // Value is a C# null as not supplied; the text is sized to 100 characters.
                if (buffer == null)
                    command.Parameters.Add("@param1", SqlDbType.NVarChar, 100).Value = DBNull.Value;
                else
                    command.Parameters.Add("@param1", SqlDbType.NVarChar, 100).Value = buffer;
                command.Parameters.Add("@param2", SqlDbType.Int).Value = ptr;
                // kpos 0 means no card and is sent as SQL NULL, so kpos 0 gives NULL and kpos 15
                // gives 15. The same zero test later picks the discount path.
                command.Parameters.Add("@fk_kartica", SqlDbType.Int).Value = (kpos == 0) ? Convert.DBNull : kpos;
                command.Parameters.Add("@VrstaAkcionogCenovnika", SqlDbType.Int).Value = User.Point.Sector.Pricer;
                command.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = User.Point.Sector.Ptr;
                // SqlClient fills the return-value parameter only once all result sets have been
                // read, which Fill does before the code below reads it.
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                var dA = new SqlDataAdapter(command);
                var dS = new DataSet();
                // Fill runs the command on the connection opened above and leaves that connection
                // open afterwards.
                dA.Fill(dS);


                // Any nonzero code skips the whole mapping block and reaches the caller in
                // errors.Ptr.
                errors.Ptr = int.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    // Only the first row of table 0 is used. An empty table makes the indexer
                    // throw IndexOutOfRangeException, which the outer catch turns into
                    // errors.Message.
                    var drArt = dS.Tables[0].Rows[0];

                    // The name format number comes from the DisplayItemNameOnFiscalPrinterFormat
                    // static item and is handed to TradeItem together with the row.
                    string sNameFormat = Albeno.Pos.Devices.TradeItem.TradeItemNameFormat(drArt,
                                                                                User.Point.StaticItems.GetInteger(
                                                                                    StaticItemType.
                                                                                        DisplayItemNameOnFiscalPrinterFormat));

                    var ItemTagFiscal = string.Empty;
                    // The try covers a missing ItemTagFiscal column, where the DataRow indexer
                    // throws; a DBNull value already converts through ToString. Every optional
                    // column below uses this same try-and-default pattern.
                    try
                    {
                        ItemTagFiscal = drArt["ItemTagFiscal"].ToString();
                    }
                    catch
                    {
                        ItemTagFiscal = string.Empty;
                    }

                    // Builds the fiscal item from the row. Math.Abs makes the PLU positive, so
                    // -123 and 123 both give 123. MpcFixedPriceDiscount is probed with
                    // Columns.Contains and falls back to 0 when absent. The direct casts require
                    // exactly these column types and non-null values, otherwise they throw into
                    // the outer catch. Tarifa_Fiskalna is read as Int32 and then narrowed to byte.
                    record.Fiscal = new Albeno.Pos.Devices.TradeItem(Math.Abs((int)drArt["plu"]), drArt["nazivArt"].ToString(),
                                                   (decimal)drArt["cena"], (decimal)drArt["CenaCenovnik"],
                                                   (byte)(Int32)drArt["Tarifa_Fiskalna"], sNameFormat,
                                                   Albeno.Pos.SCO.Converter.Convert2Decimal(drArt.Table.Columns.Contains("MpcFixedPriceDiscount") ? drArt["MpcFixedPriceDiscount"] : 0),
                                                   
                                                   ItemTagFiscal ,drArt["Stara_Sifra"].ToString(),drArt["JME"].ToString(),drArt["Barkod"].ToString()
                                                   );
                    // A ZaVagu value of 1 turns on DisplayQuantityAlways; the same column drives
                    // the flag bits set further down.
                    record.Fiscal.DisplayQuantityAlways = Convert.ToInt32(drArt["ZaVagu"]) == 1;
                    record.Fiscal.DiscountPercent = (decimal)drArt["ProcPopustaPoAkciji"];
                    // Flags is rebuilt from zero here, so bits left from an earlier article on a
                    // reused record do not carry over.
                    record.Flags = 0;
                    // This branch excludes the cover branch. A daLiKaucija article sets bit 1,
                    // plus 0x10 when DaliAmbalazaMozeSamostalno is 1, and never reads table 2, so
                    // Cover and CoverSecondary keep their earlier values.
                    if ((bool)drArt["daLiKaucija"])
                    {
                        record.Flags |= 1;
                        // The cast to Int16 requires a smallint column; any other integer type
                        // throws.
                        if ((Int16)drArt["DaliAmbalazaMozeSamostalno"] == 1)
                            record.Flags |= 0x10;
                    }
                    else
                        if ((dS.Tables.Count > 2) && (dS.Tables[2].Rows.Count > 0))
                        {
                            record.Cover = new Receipt.Cover((Int32)dS.Tables[2].Rows[0]["fk_artikalAmbalaza"],
                                                             (decimal)dS.Tables[2].Rows[0]["VaziZa"]);
                            try
                            {
                                // The secondary pair goes through the Converter helpers and is
                                // stored only when both values are positive. For example, an id of
                                // 0 with a quantity of 6 leaves CoverSecondary unchanged. Any
                                // exception here sets CoverSecondary to null instead of failing
                                // the lookup.
                                var iArtSecondary = Albeno.Pos.SCO.Converter.Convert2Int(dS.Tables[2].Rows[0]["fk_artikalAmbalazaSekundarna"]);
                                var dVaziZaSecondary = Albeno.Pos.SCO.Converter.Convert2Decimal(dS.Tables[2].Rows[0]["VaziZaSekundarna"]);
                                if (iArtSecondary > 0 && dVaziZaSecondary > 0)
                                {
                                    record.CoverSecondary = new Receipt.Cover(iArtSecondary,
                                                                           dVaziZaSecondary);
                                }
                            }
                            catch
                            {
                                record.CoverSecondary = null;
                            }
                        }
                    // Bit 0x8 depends only on the Usluga column, whatever the other bits are.
                    if ((bool)drArt["Usluga"])
                        record.Flags |= 0x8;
                    // ZaVagu 1 adds 0x2 and 0x4, ZaVagu 2 adds only 0x2, and any other value adds
                    // nothing. With daLiKaucija true, DaliAmbalazaMozeSamostalno 1, Usluga false
                    // and ZaVagu 1, Flags ends as 0x1 | 0x10 | 0x6 = 0x17.
                    switch ((Int32)drArt["ZaVagu"])
                    {
                        case 1:
                            record.Flags |= (0x2 + 0x4);
                            break;
                        case 2:
                            record.Flags |= 0x2;
                            break;
                    }
                    // The check is on only when KontrolnoMerenje equals 1. Convert.ToDecimal
                    // throws on DBNull in PtcTolerancije, which lands in the outer catch.
                    record.CheckoutScaleCheck = Convert.ToInt16(drArt["KontrolnoMerenje"]) == 1;
                    record.CheckoutScaleTolerance = Convert.ToDecimal(drArt["PtcTolerancije"]);

                    record.Id = (int)drArt["sifraArt"];
                    // Price comes from the TradeItem built above rather than being read again from
                    // the row.
                    record.Price = record.Fiscal.Price;
                    record.Ptr = (int)drArt["fk_artikal"];
                    record.Tariff = (Int32)drArt["fk_PoreskaStopaDatum"];
                    record.AcModel = (Int32)drArt["ModelAC"];
                    // AcModel goes to both objects. AcModelOrigin falls back to the same ModelAC
                    // value when ModelAcOrigin is missing or not an Int32.
                    receiptItem.AcModel = (Int32)drArt["ModelAC"];
                    try
                    {
                        receiptItem.AcModelOrigin = (Int32)drArt["ModelAcOrigin"];
                    }
                    catch
                    {
                        receiptItem.AcModelOrigin = (Int32)drArt["ModelAC"];
                    }
                    // When fk_Akcija is NULL, DiscountId is not assigned and keeps whatever value
                    // record already had.
                    if (drArt["fk_Akcija"] != DBNull.Value)
                        record.DiscountId = (Int32)drArt["fk_Akcija"];

                    // OriginalPrice reads the same CenaCenovnik column that was passed to
                    // TradeItem as its second price.
                    record.OriginalPrice = (decimal)drArt["CenaCenovnik"];
                    record.DiscountPercent = (decimal)drArt["ProcPopustaPoAkciji"];
                    record.CanChangePrice = (bool)drArt["MogucaPromenaCene"];
                    record.Item18Plus = (bool)drArt["Artikal18Plus"];

                    // These three columns are required booleans, with no try; a missing column or
                    // NULL fails the whole lookup.
                    record.ItemAntiTheftTagSCO = (bool)drArt["ZastitaZaKradjuSCO"];
                    record.ItemWeightNoCheckSCO = (bool)drArt["ArtikalNeProveravaTezinuSCO"];
                    record.IsMeasurable = (bool)drArt["DaLiSeMeri"];


                    try
                    {
                        // Stored as raw text; nothing here parses it.
                        record.LoyaltyCardsDiscount = drArt["LoyaltyKarticeParametar"].ToString();
                    }
                    catch
                    {
                        record.LoyaltyCardsDiscount = string.Empty;
                    }

                    try
                    {
                        // Falls back to false when DaLiKomadniArtikal is missing or NULL.
                        record.DaLiKomadni = (bool)drArt["DaLiKomadniArtikal"];

                    }
                    catch
                    {
                        record.DaLiKomadni = false;
                    }
                    try
                    {
                        // Both pre-type-4 values fall back to 0 when their columns are absent or
                        // NULL.
                        record.CenaPreTip4 = (decimal)drArt["Cena_PreTip4"];
                    }
                    catch
                    {
                        record.CenaPreTip4 = 0;
                    }

                    try
                    {
                        record.ProcPopustaPreTip4 = (decimal)drArt["ProcPopusta_PreTip4"];
                    }
                    catch
                    {
                        record.ProcPopustaPreTip4 = 0;
                    }

                    try
                    {
                        // The two cash-back values default to false and to an empty string
                        // respectively when their columns cannot be read.
                        record.IzuzetakProfitAppCashBack = (bool)drArt["IzuzetakProfitAppCashBack"];

                    }
                    catch
                    {
                        record.IzuzetakProfitAppCashBack = false;
                    }

                    try
                    {
                        record.GrupePopustaProfitAppCashBack = drArt["GrupePopustaProfitAppCashBack"].ToString();

                    }
                    catch
                    {
                        record.GrupePopustaProfitAppCashBack = string.Empty;
                    }


                    try
                    {
                        // The cast to long requires a bigint column; an int column throws here and
                        // leaves 0.
                        record.FkAkcijaModel11_PreTip4 = (long)drArt["FkAkcijaModel11_PreTip4"];

                    }
                    catch
                    {
                        record.FkAkcijaModel11_PreTip4 = 0;
                    }

                    try
                    {
                        // Falls back to 104 when Fk_St_22 is missing or not an Int32.
                        record.Fk_St_22 = (int)drArt["Fk_St_22"];

                    }
                    catch
                    {
                        record.Fk_St_22 = 104;
                    }
                    
                    try
                    {
                        // Falls back to false when ZasticenaCena is missing or NULL.
                        record.ProtectedPrice = (bool)drArt["ZasticenaCena"];
                    }
                    catch
                    {
                        record.ProtectedPrice = false;
                    }

                    try
                    {
                        // Falls back to 0 when Poreska_Stopa is missing or NULL.
                        record.TaxPercentage = (decimal)drArt["Poreska_Stopa"];
                    }
                    catch
                    {
                        record.TaxPercentage = 0;
                    }

                    // record.Discount copies the current AcModel, Price, DiscountPercent and
                    // DiscountId. It must stay after those assignments, or it would pick up stale
                    // values.
                    record.Discount.AcModel = record.AcModel;
                    record.Discount.Price = record.Price;
                    record.Discount.Percent = record.DiscountPercent;
                    record.Discount.Id = record.DiscountId;

                    // Both maps are keyed by Pk_Id, and Dictionary.Add throws on a repeated key.
                    // Two table 4 rows sharing a Pk_Id therefore abort the lookup through the
                    // outer catch. In table 5, the surrounding try stops the loop and keeps the
                    // entries added so far.
                    var loyaltyDiscounts = new Dictionary<int, DiscountParameters>();
                    var loyaltyCardsDiscounts = new Dictionary<int, DiscountParameters>();

                    //prvo se ided Loyalty akcije
                    foreach (DataRow row in dS.Tables[4].Rows)
                    {
                        // There is no try around table 4, so a row with a missing column or a
                        // wrongly typed value fails the whole lookup.
                        var discounts = new DiscountParameters
                        {
                            AcModel = (int)row["ModelAC_Loyalty"],
                            Price = (decimal)row["cena_Loyalty"],
                            Percent = (decimal)row["ProcPopustaPoAkciji_Loyalty"]
                        };
                        if (row["fk_Akcija_Loyalty"] != DBNull.Value)
                            discounts.Id = (int)row["fk_Akcija_Loyalty"];

                        loyaltyDiscounts.Add((int)row["Pk_Id"], discounts);
                    }

                    //dodaju se i serij loyalty kartica iz baze
                    foreach (DataRow row in dS.Tables[3].Rows)
                    {
                        // A linear search finds the action whose key equals ID_LoyaltyAkcije and
                        // appends Serija to it. For example, a row with ID 7 goes to action 7,
                        // while a row with ID 9 and no action 9 is dropped. This must happen
                        // before the values are copied into record.LoyaltyDiscounts below.
                        foreach (var kvp in loyaltyDiscounts)
                        {
                            if (kvp.Key == (int)row["ID_LoyaltyAkcije"])
                            {
                                kvp.Value.LoyaltySeries.Add(row["Serija"].ToString());
                                break;
                            }
                        }
                    }


                    try
                    {
                        //dodaju se i clubcard loyalty kartica iz baze
                        foreach (DataRow row in dS.Tables[6].Rows)
                        {
                            // Club cards are matched the same way. The empty catch lets a missing
                            // table 6 or a bad row silently end the loop, and cards attached
                            // before the failure stay in place.
                            foreach (var kvp in loyaltyDiscounts)
                            {
                                if (kvp.Key == (int)row["ID_LoyaltyAkcije"])
                                {
                                    kvp.Value.LoyaltyClubCards.Add(row["CardClub"].ToString());
                                    break;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }


                    // Appends to record.LoyaltyDiscounts without clearing what it already held.
                    record.LoyaltyDiscounts.AddRange(loyaltyDiscounts.Values);

                    //i zatim Loyalty kartice akcije
                    try
                    {
                        // Card actions from table 5 get no series or club cards. A failure ends
                        // the loop but keeps the entries built so far.
                        foreach (DataRow row in dS.Tables[5].Rows)
                        {
                            var cardsDiscounts = new DiscountParameters
                            {
                                AcModel = (int)row["ModelAC_Loyalty"],
                                Price = (decimal)row["cena_Loyalty"],
                                Percent = (decimal)row["ProcPopustaPoAkciji_Loyalty"]
                            };
                            if (row["fk_Akcija_Loyalty"] != DBNull.Value)
                                cardsDiscounts.Id = (int)row["fk_Akcija_Loyalty"];

                            loyaltyCardsDiscounts.Add((int)row["Pk_Id"], cardsDiscounts);
                        }
                    }
                    catch
                    {
                    }

                    // Appended even when the loop above stopped early, so this list may hold only
                    // part of table 5.
                    record.LoyaltyCardsDiscounts.AddRange(loyaltyCardsDiscounts.Values);

                    // TipBlokadePopusta is required. int.Parse throws on NULL or non-numeric text,
                    // which fails the lookup.
                    record.DiscountBlockType = int.Parse(drArt["TipBlokadePopusta"].ToString());
                    try
                    {
                        // Falls back to 0 when BezPrimenePopusta is missing or not numeric.
                        record.NoDiscountBaseFlag = int.Parse(drArt["BezPrimenePopusta"].ToString());
                    }
                    catch
                    {
                        record.NoDiscountBaseFlag = 0;
                    }

                    // A zero VaziZa becomes 1, so 6 stays 6 and 0 becomes 1.
                    receiptItem.Count = (decimal)drArt["VaziZa"];
                    if (receiptItem.Count == 0)
                        receiptItem.Count = 1;

                    // fk_ArtikalEan goes to both objects. Barcode is assigned only when Barkod is
                    // not NULL and otherwise keeps its previous value.
                    record.Ean = receiptItem.Ean = (Int32)drArt["fk_ArtikalEan"];
                    if (drArt["Barkod"] != DBNull.Value)
                        record.Barcode = (string)drArt["Barkod"];

                    // Copy runs after every Fiscal field above has been set, so the item's fiscal
                    // data includes DisplayQuantityAlways and DiscountPercent.
                    receiptItem.Fiscal = record.Fiscal.Copy();
                    // A percentage is used only when it is strictly between 0 and 100, so both 0
                    // and 100 are ignored.
                    decimal popust = (decimal)drArt["procPopusta"];
                    // Without a card, the article's own procPopusta becomes a DiscountItem whose
                    // quantity is decimal.MinValue, and each table 1 row adds one keyed by its
                    // kolicina. For example, procPopusta 5 plus a row with kolicina 10 and
                    // procPopusta 8 gives (MinValue, 5) and (10, 8).
                    if (kpos == 0)
                    {
                        if ((popust > 0) && (popust < 100))
                            record.Discounts.Add(new ReceiptRecord.DiscountItem(decimal.MinValue, popust));
                        foreach (DataRow dr in dS.Tables[1].Rows)
                        {
                            popust = (decimal)dr["procPopusta"];
                            if ((popust > 0) && (popust < 100))
                                record.Discounts.Add(new ReceiptRecord.DiscountItem((decimal)dr["kolicina"], popust));
                        }
                    }
                    else
                    {
                        // With a card, table 1 is not read and the one valid percentage goes to
                        // OffKpos, so kpos 15 with procPopusta 5 sets OffKpos to 5.
                        if ((popust > 0) && (popust < 100))
                            record.OffKpos = popust;
                    }

                    // Both exits of this method call Stop before returning.
                    Stop();
                    return null;
                }
            }
            catch (Exception e)
            {
                // Only the message text is kept. Ptr holds the procedure code if it had already
                // been read, or 0 when the failure came earlier.
                errors.Message = e.Message;
            }

            Stop();
            return errors;
        }
		
		/// <summary>
		/// Runs the same lookup as the overload above with three more procedure inputs. quantity,
		/// price and discount1 are used only as parameters; the mapping never reads them. The
		/// null-on-success and Errors-on-failure rules are unchanged.
		/// </summary>
		public Errors Record(ReceiptRecord record, ReceiptItem receiptItem, int type, int ptr, string buffer, int kpos,  decimal quantity,
			decimal price,
			decimal  discount1)

		{
		
		var errors = new Errors(0);

            try
            {
                // Uses the same shared connection field as every other lookup here.
                if (connection == null)
                    connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open)
                    connection.Open();

                
                var command = new SqlCommand("sp_posGetArtikal2", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;

                command.Parameters.Add("@tip", SqlDbType.Int).Value = type;
                command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
                command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;
                command.Parameters.Add("@fk_PoslovnaGodina", SqlDbType.Int).Value = User.Point.Sector.Unit.Year;
                if (buffer == null)
                    command.Parameters.Add("@param1", SqlDbType.NVarChar, 100).Value = DBNull.Value;
                else
                    command.Parameters.Add("@param1", SqlDbType.NVarChar, 100).Value = buffer;
                command.Parameters.Add("@param2", SqlDbType.Int).Value = ptr;
                command.Parameters.Add("@fk_kartica", SqlDbType.Int).Value = (kpos == 0) ? Convert.DBNull : kpos;
                command.Parameters.Add("@VrstaAkcionogCenovnika", SqlDbType.Int).Value = User.Point.Sector.Pricer;
                command.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = User.Point.Sector.Ptr;
				// These three Decimal parameters are the only difference from the other overload's
				// command; the NULL handling of buffer and kpos is the same.
				command.Parameters.Add("@Procenat", SqlDbType.Decimal).Value = discount1;
				command.Parameters.Add("@CenaUmanjenja", SqlDbType.Decimal).Value = price;
				command.Parameters.Add("@vazi_za", SqlDbType.Decimal).Value = quantity;
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
				
                var dA = new SqlDataAdapter(command);
                var dS = new DataSet();
                dA.Fill(dS);


                // A nonzero code skips the mapping and is returned in errors.Ptr.
                errors.Ptr = int.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    // A missing first row throws and ends in the outer catch.
                    var drArt = dS.Tables[0].Rows[0];

                    string sNameFormat = Albeno.Pos.Devices.TradeItem.TradeItemNameFormat(drArt,
                                                                                User.Point.StaticItems.GetInteger(
                                                                                    StaticItemType.
                                                                                        DisplayItemNameOnFiscalPrinterFormat));

                    var ItemTagFiscal = string.Empty;
                    try
                    {
                        ItemTagFiscal = drArt["ItemTagFiscal"].ToString();
                    }
                    catch
                    {
                        ItemTagFiscal = string.Empty;
                    }


                    // Same construction as above, so a PLU of -45 becomes 45, and
                    // MpcFixedPriceDiscount defaults to 0 when the column is absent.
                    record.Fiscal = new Albeno.Pos.Devices.TradeItem(Math.Abs((int)drArt["plu"]), drArt["nazivArt"].ToString(),
                                                   (decimal)drArt["cena"], (decimal)drArt["CenaCenovnik"],
                                                   (byte)(Int32)drArt["Tarifa_Fiskalna"], sNameFormat,
                                                   Albeno.Pos.SCO.Converter.Convert2Decimal(drArt.Table.Columns.Contains("MpcFixedPriceDiscount") ? drArt["MpcFixedPriceDiscount"] : 0),
                                                   
                                                   ItemTagFiscal, drArt["Stara_Sifra"].ToString(), drArt["JME"].ToString(), drArt["Barkod"].ToString());
					
                    record.Fiscal.DisplayQuantityAlways = Convert.ToInt32(drArt["ZaVagu"]) == 1;
                    record.Fiscal.DiscountPercent = (decimal)drArt["ProcPopustaPoAkciji"];
                    // Cleared before the bits are set, as in the other overload.
                    record.Flags = 0;
                    if ((bool)drArt["daLiKaucija"])
                    {
                        record.Flags |= 1;
                        if ((Int16)drArt["DaliAmbalazaMozeSamostalno"] == 1)
                            record.Flags |= 0x10;
                    }
                    else
                        if ((dS.Tables.Count > 2) && (dS.Tables[2].Rows.Count > 0))
                        {
                            record.Cover = new Receipt.Cover((Int32)dS.Tables[2].Rows[0]["fk_artikalAmbalaza"],
                                                             (decimal)dS.Tables[2].Rows[0]["VaziZa"]);
                            try
                            {
                                var iArtSecondary =
                                    Albeno.Pos.SCO.Converter.Convert2Int(
                                        dS.Tables[2].Rows[0]["fk_artikalAmbalazaSekundarna"]);
                                var dVaziZaSecondary =
                                    Albeno.Pos.SCO.Converter.Convert2Decimal(
                                        dS.Tables[2].Rows[0]["VaziZaSekundarna"]);
                                // The secondary cover needs both values above zero; an exception
                                // leaves it null.
                                if (iArtSecondary > 0 && dVaziZaSecondary > 0)
                                {
                                    record.CoverSecondary = new Receipt.Cover(iArtSecondary,
                                                                           dVaziZaSecondary);
                                }
                            }
                            catch
                            {
                                record.CoverSecondary = null;
                            }
                        }
                    if ((bool)drArt["Usluga"])
                        record.Flags |= 0x8;
                    // For example, Usluga true, daLiKaucija false and ZaVagu 2 give 0x8 | 0x2 =
                    // 0xA.
                    switch ((Int32)drArt["ZaVagu"])
                    {
                        case 1:
                            record.Flags |= (0x2 + 0x4);
                            break;
                        case 2:
                            record.Flags |= 0x2;
                            break;
                    }
                    record.CheckoutScaleCheck = Convert.ToInt16(drArt["KontrolnoMerenje"]) == 1;
                    record.CheckoutScaleTolerance = Convert.ToDecimal(drArt["PtcTolerancije"]);

                    record.Id = (int)drArt["sifraArt"];
                    // Price is taken from the TradeItem rather than from the row.
                    record.Price = record.Fiscal.Price;
                    record.Ptr = (int)drArt["fk_artikal"];
                    record.Tariff = (Int32)drArt["fk_PoreskaStopaDatum"];
                    record.AcModel = (Int32)drArt["ModelAC"];
                    receiptItem.AcModel = (Int32)drArt["ModelAC"];
                    try
                    {
                        receiptItem.AcModelOrigin = (Int32)drArt["ModelAcOrigin"];
                    }
                    catch
                    {
                        receiptItem.AcModelOrigin = (Int32)drArt["ModelAC"];
                    }
                    // DiscountId keeps its earlier value when fk_Akcija is NULL.
                    if (drArt["fk_Akcija"] != DBNull.Value)
                        record.DiscountId = (Int32)drArt["fk_Akcija"];

                    record.OriginalPrice = (decimal)drArt["CenaCenovnik"];
                    record.DiscountPercent = (decimal)drArt["ProcPopustaPoAkciji"];
                    record.CanChangePrice = (bool)drArt["MogucaPromenaCene"];
                    record.Item18Plus = (bool)drArt["Artikal18Plus"];

                    record.ItemAntiTheftTagSCO = (bool)drArt["ZastitaZaKradjuSCO"];
                    record.ItemWeightNoCheckSCO = (bool)drArt["ArtikalNeProveravaTezinuSCO"];
                    record.IsMeasurable = (bool)drArt["DaLiSeMeri"];

                    try
                    {
                        record.LoyaltyCardsDiscount = drArt["LoyaltyKarticeParametar"].ToString();
                    }
                    catch
                    {
                        record.LoyaltyCardsDiscount = string.Empty;
                    }

                    try
                    {
                        record.DaLiKomadni = (bool)drArt["DaLiKomadniArtikal"];

                    }
                    catch
                    {
                        record.DaLiKomadni = false;
                    }

                    try
                    {
                        record.CenaPreTip4 = (decimal)drArt["Cena_PreTip4"];
                    }
                    catch
                    {
                        record.CenaPreTip4 = 0;
                    }

                    try
                    {
                        record.ProcPopustaPreTip4 = (decimal)drArt["ProcPopusta_PreTip4"];
                    }
                    catch
                    {
                        record.ProcPopustaPreTip4 = 0;
                    }


                    try
                    {
                        // Requires a bigint column; anything else leaves 0.
                        record.FkAkcijaModel11_PreTip4 = (long)drArt["FkAkcijaModel11_PreTip4"];

                    }
                    catch
                    {
                        record.FkAkcijaModel11_PreTip4 = 0;
                    }

                    try
                    {
                        record.IzuzetakProfitAppCashBack = (bool)drArt["IzuzetakProfitAppCashBack"];

                    }
                    catch
                    {
                        record.IzuzetakProfitAppCashBack = false;
                    }

                    try
                    {
                        record.GrupePopustaProfitAppCashBack = drArt["GrupePopustaProfitAppCashBack"].ToString();

                    }
                    catch
                    {
                        record.GrupePopustaProfitAppCashBack = string.Empty;
                    }


                    try
                    {
                        // Falls back to 104 when the column is missing or not an Int32.
                        record.Fk_St_22 = (int)drArt["Fk_St_22"];

                    }
                    catch
                    {
                        record.Fk_St_22 = 104;
                    }
                    
                    try
                    {
                        record.ProtectedPrice = (bool)drArt["ZasticenaCena"];
                    }
                    catch
                    {
                        record.ProtectedPrice = false;
                    }

                    try
                    {
                        record.TaxPercentage = (decimal)drArt["Poreska_Stopa"];
                    }
                    catch
                    {
                        record.TaxPercentage = 0;
                    }

                    // Must follow the assignments it copies from.
                    record.Discount.AcModel = record.AcModel;
                    record.Discount.Price = record.Price;
                    record.Discount.Percent = record.DiscountPercent;
                    record.Discount.Id = record.DiscountId;

                    // A duplicate Pk_Id in table 4 fails the lookup, while one in table 5 only
                    // ends that loop.
                    var loyaltyDiscounts = new Dictionary<int, DiscountParameters>();
                    var loyaltyCardsDiscounts = new Dictionary<int, DiscountParameters>();

                    //prvo se ided Loyalty akcije
                    foreach (DataRow row in dS.Tables[4].Rows)
                    {
                        var discounts = new DiscountParameters
                        {
                            AcModel = (int)row["ModelAC_Loyalty"],
                            Price = (decimal)row["cena_Loyalty"],
                            Percent = (decimal)row["ProcPopustaPoAkciji_Loyalty"]
                        };
                        if (row["fk_Akcija_Loyalty"] != DBNull.Value)
                            discounts.Id = (int)row["fk_Akcija_Loyalty"];

                        loyaltyDiscounts.Add((int)row["Pk_Id"], discounts);
                    }

                    //dodaju se i serij loyalty kartica iz baze
                    foreach (DataRow row in dS.Tables[3].Rows)
                    {
                        // Series rows without a matching action are dropped.
                        foreach (var kvp in loyaltyDiscounts)
                        {
                            if (kvp.Key == (int)row["ID_LoyaltyAkcije"])
                            {
                                kvp.Value.LoyaltySeries.Add(row["Serija"].ToString());
                                break;
                            }
                        }
                    }


                    // Failures in this loop are swallowed, and earlier cards are kept.
                    try
                    {
                        //dodaju se i clubcard loyalty kartica iz baze
                        foreach (DataRow row in dS.Tables[6].Rows)
                        {
                            foreach (var kvp in loyaltyDiscounts)
                            {
                                if (kvp.Key == (int)row["ID_LoyaltyAkcije"])
                                {
                                    kvp.Value.LoyaltyClubCards.Add(row["CardClub"].ToString());
                                    break;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                   
                    record.LoyaltyDiscounts.AddRange(loyaltyDiscounts.Values);

                    //i zatim Loyalty kartice akcije
                    try
                    {
                        // Entries added before a failure still reach record.LoyaltyCardsDiscounts.
                        foreach (DataRow row in dS.Tables[5].Rows)
                        {
                            var cardsDiscounts = new DiscountParameters
                            {
                                AcModel = (int)row["ModelAC_Loyalty"],
                                Price = (decimal)row["cena_Loyalty"],
                                Percent = (decimal)row["ProcPopustaPoAkciji_Loyalty"]
                            };
                            if (row["fk_Akcija_Loyalty"] != DBNull.Value)
                                cardsDiscounts.Id = (int)row["fk_Akcija_Loyalty"];

                            loyaltyCardsDiscounts.Add((int)row["Pk_Id"], cardsDiscounts);
                        }
                    }
                    catch
                    {
                    }

                    record.LoyaltyCardsDiscounts.AddRange(loyaltyCardsDiscounts.Values);

                    // Throws, and fails the lookup, on NULL or non-numeric text.
                    record.DiscountBlockType = int.Parse(drArt["TipBlokadePopusta"].ToString());
                    try
                    {
                        record.NoDiscountBaseFlag = int.Parse(drArt["BezPrimenePopusta"].ToString());
                    }
                    catch
                    {
                        record.NoDiscountBaseFlag = 0;
                    }

                    // A zero count becomes 1.
                    receiptItem.Count = (decimal)drArt["VaziZa"];
                    if (receiptItem.Count == 0)
                        receiptItem.Count = 1;

                    record.Ean = receiptItem.Ean = (Int32)drArt["fk_ArtikalEan"];
                    if (drArt["Barkod"] != DBNull.Value)
                        record.Barcode = (string)drArt["Barkod"];

                    // Copied after all Fiscal fields have been set.
                    receiptItem.Fiscal = record.Fiscal.Copy();
                    decimal popust = (decimal)drArt["procPopusta"];
                    // For example, procPopusta 100 is skipped, and a table 1 row with kolicina 3
                    // and procPopusta 10 adds only (3, 10).
                    if (kpos == 0)
                    {
                        if ((popust > 0) && (popust < 100))
                            record.Discounts.Add(new ReceiptRecord.DiscountItem(decimal.MinValue, popust));
                        foreach (DataRow dr in dS.Tables[1].Rows)
                        {
                            popust = (decimal)dr["procPopusta"];
                            if ((popust > 0) && (popust < 100))
                                record.Discounts.Add(new ReceiptRecord.DiscountItem((decimal)dr["kolicina"], popust));
                        }
                    }
                    else
                    {
                        // With a card, the single valid percentage goes to OffKpos and table 1 is
                        // ignored.
                        if ((popust > 0) && (popust < 100))
                            record.OffKpos = popust;
                    }

                    Stop();
                    return null;
                }
            }
            catch (Exception e)
            {
                // Ptr keeps the procedure code if it was read before the exception.
                errors.Message = e.Message;
            }

            Stop();
			return errors;
		}
		
        /// <summary>
        /// Looks up a free article by barcode through sp_PosGetArtikalGratis and fills item from
        /// the first row. Returns null on success. A return value of 1 gives Errors(75), 2 gives
        /// Errors(568), and any other nonzero value returns the initial Errors(0). An exception
        /// leaves its message on whichever errors object is current.
        /// </summary>
        public Errors GetFreeTradeItem(FreeTradeItem item, string barcode)
        {
            var errors = new Errors(0);
            try
            {
                if (connection == null)
                    connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open)
                    connection.Open();


                // No CommandTimeout is set, so SqlCommand's default of 30 seconds applies.
                var command = new SqlCommand("sp_PosGetArtikalGratis", connection);
                command.CommandType = CommandType.StoredProcedure;


                command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
                command.Parameters.Add("@jezik_id", SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;
                command.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = User.Point.Sector.Ptr;
                // The barcode is sent as nvarchar sized to 25 characters.
                command.Parameters.Add("@barkod", SqlDbType.NVarChar, 25).Value = barcode;
                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                var dA = new SqlDataAdapter(command);
                var dS = new DataSet();
                dA.Fill(dS);


                // Read after Fill, once the result sets have been consumed.
                int ret = int.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                if (ret == 0)
                {

                    // These four columns are required. The string casts throw on NULL, and the int
                    // casts require int columns.
                    item.Id = (int)dS.Tables[0].Rows[0]["Fk_Artikal"];
                    item.Code = (string)dS.Tables[0].Rows[0]["Barkod"];
                    item.Name = (string)dS.Tables[0].Rows[0]["NazivArtikla"];
                    item.BarcodeQuantity = (int)dS.Tables[0].Rows[0]["BarkodVaziZa"];
                    try
                    {
                        // Falls back to an empty string when SifraPrikaz is missing or NULL.
                        item.CodeId = (string)dS.Tables[0].Rows[0]["SifraPrikaz"];
                    }
                    catch
                    {
                        item.CodeId = string.Empty;
                    }

                    Stop();
                    return null;
                }
                // Codes 1 and 2 map to fixed error numbers; the two checks cannot both match.
                if (ret == 1)
                {
                    errors = new Errors(75);
                }
                if (ret == 2)
                {
                    errors = new Errors(568);
                }

            }
            catch (Exception ex)
            {
                // Exceptions from Fill, from the parse or from the casts happen before the code
                // checks, so errors is still Errors(0) when the message is set.
                errors.Message = ex.Message;
            }

            return errors;

        }
		
        /// <summary>
        /// Replaces fiscal's PLU with the DodatniPLU stored for artikalId and makes sure its name
        /// starts with the unit's AdditionalTradeItemNamePrefix. Returns null on success and an
        /// Errors carrying the exception message otherwise; no procedure return value is read.
        /// </summary>
        public Errors SetFiscalTradeItemPlu(Albeno.Pos.Devices.TradeItem fiscal, int artikalId)
        {
            var errors = new Errors(0);

            try
            {
                if (connection == null)
                    connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open)
                    connection.Open();

                var command = new SqlCommand("sp_posGetArtikalDodatniPLU", connection);
                command.CommandType = CommandType.StoredProcedure;
                // Same sixty-second timeout as the article lookup.
                command.CommandTimeout = 60;

                command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
                command.Parameters.Add("@fk_artikal", SqlDbType.Int).Value = artikalId;


                var dA = new SqlDataAdapter(command);
                var dS = new DataSet();
                dA.Fill(dS);

                // An empty table 0 throws IndexOutOfRangeException, which the catch below turns
                // into errors.Message.
                var drArt = dS.Tables[0].Rows[0];

                // DodatniPLU must be a non-null int.
                fiscal.Ptr = (int)drArt["DodatniPLU"];

                // The StartsWith test keeps the prefix from being added twice. With prefix "D-"
                // and name "Milk", the first call gives "D-Milk" and a repeat call leaves it
                // unchanged.
                if (!fiscal.Name.StartsWith(user.Point.Sector.Unit.AdditionalTradeItemNamePrefix))
                    fiscal.Name = user.Point.Sector.Unit.AdditionalTradeItemNamePrefix + fiscal.Name;

                return null;
            }
            catch (Exception e)
            {
                // fiscal keeps any changes made before the exception.
                errors.Message = e.Message;
            }

            Stop();
            return errors;
        }

        /// <summary>
        /// Runs sp_KposPosInsertRacunBezPBL on a command supplied by the caller, linking receipt
        /// header ptr to document target under the current User.Ptr. There is no try block, so SQL
        /// errors reach the caller.
        /// </summary>
        public void ReflectKpos2(SqlCommand command, long ptr, long target)
        {
            // Clearing drops the parameters from the command's previous use. CommandType,
            // connection and transaction stay as the caller set them.
            command.Parameters.Clear();
            command.CommandText = "sp_KposPosInsertRacunBezPBL";

            // Both ids are sent as BigInt, matching the long arguments.
            command.Parameters.Add("@Fk_RacunZaglavlje", SqlDbType.BigInt).Value = ptr;
            command.Parameters.Add("@Fk_Dokument", SqlDbType.BigInt).Value = target;
            command.Parameters.Add("@Kor_ID", SqlDbType.Int).Value = User.Ptr;

            // The affected-row count returned by ExecuteNonQuery is discarded.
            command.ExecuteNonQuery();
        }
    }
}
