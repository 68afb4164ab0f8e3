using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Collections;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Kpos2;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Object=System.Object;

namespace Albeno.Pos.Hosts
{
    // Host's receipt-modifier factory, apart from Host.RightsSessoffAndChecks.cs: it builds the discount modifiers over the
    // receipt control Receipts (UI layer), so it joins the build with the discounts and the UI.
    partial class Host
    {
        /// <summary>
        /// Builds the global receipt modifiers and, as a side effect, refills the passed
        /// forced-discount collection. The regular discount modifier is always first, followed by
        /// one modifier per active global promotion row.
        /// </summary>
        public IList<IReceiptModifier> GetActiveGlobalReceiptModifiers(Receipts receipts, IModifierAcceptorAssistant barcodeAssistant, DiscountForcedConfigurationCollection discountForcedParametersCollection, IList<IDiscountBarCode> manualDisplay)
        {
            NonFiscalReceiptConfiguration configuration = NonFiscalReceiptConfiguration.FromStaticItems(user.Point.StaticItems);
            if (discountForcedParametersCollection != null)
            {
                // The collection is cleared before the query, so if the query throws, the caller
                // is left with an empty collection rather than stale entries.
                discountForcedParametersCollection.Clear();
            }
            if (connection == null) connection = new SqlConnection(connectionString);
            if (connection.State != ConnectionState.Open) connection.Open();
            SqlCommand cmd = new SqlCommand("sp_PosGetIDGlobalnihAkcijaAktivnih", connection);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 60;
            cmd.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = User.Point.Sector.Ptr;
            cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
            SqlDataAdapter adapter = new SqlDataAdapter(cmd);
            DataSet dataset = new DataSet();
            adapter.Fill(dataset);
            IList<IReceiptModifier> globalDiscountsModifiers = new List<IReceiptModifier>();
            globalDiscountsModifiers.Add(GetRegularDiscountReceiptModifier(configuration));
            foreach (DataRow row in dataset.Tables[0].Rows)
            {
                globalDiscountsModifiers.Add(GetReceiptModifier(receipts, row, barcodeAssistant, configuration, manualDisplay));
            }

            DiscountForcedConfiguration discountForcedParameters;
            // Forced-discount settings come in a second result set, with their percentages in a
            // third. When a second set exists, the third must also exist, or Tables[2] throws.
            if (dataset.Tables.Count > 1)
            {
                foreach (DataRow discountForcedRow in dataset.Tables[1].Rows)
                {
                    discountForcedParameters = new DiscountForcedConfiguration();
                    discountForcedParameters.Pk_Id = (int)discountForcedRow["Pk_Id"];
                    discountForcedParameters.Datum_Od = (DateTime)discountForcedRow["Datum_Od"];
                    discountForcedParameters.Datum_Do = (DateTime)discountForcedRow["Datum_Do"];
                    discountForcedParameters.VaziZaArtikleNaAkciji = (bool)discountForcedRow["VaziZaArtikleNaAkciji"];
                    discountForcedParameters.VaziZaAkcijskuCenu = (bool)discountForcedRow["VaziZaAkcijskuCenu"];
                    discountForcedParameters.MaxIznosPopustaStavke = (decimal)discountForcedRow["MaxIznosPopustaStavke"];
                    discountForcedParameters.Fk_Razlog = (int)discountForcedRow["Fk_Razlog"];
                    discountForcedParameters.RazlogNaziv = discountForcedRow["RazlogNaziv"].ToString();
                    discountForcedParameters.DaLiAutorizacija = (bool)discountForcedRow["DaLiAutorizacija"];
                    List<DiscountForcedPercentageConfiguration> percentages = new List<DiscountForcedPercentageConfiguration>();
                    // The percentage rows are scanned in full for every forced discount and
                    // matched on Fk_PopustForsirani. Example: 5 forced discounts and 40 percentage
                    // rows mean 200 comparisons.
                    foreach (DataRow discountForcedPercentageParameters in dataset.Tables[2].Rows)
                    {
                        if ((int)discountForcedPercentageParameters["Fk_PopustForsirani"] == (int)discountForcedRow["Pk_Id"])
                        {
                            percentages.Add(new DiscountForcedPercentageConfiguration((int)discountForcedPercentageParameters[0], 
                                (decimal)discountForcedPercentageParameters[1], (int)discountForcedPercentageParameters[2]));
                        }
                    }
                    discountForcedParameters.ProcentiPopusta = percentages;
                    if (discountForcedParametersCollection != null)
                    {
                        discountForcedParametersCollection.Add(discountForcedParameters);
                    }
                }
            }
            return globalDiscountsModifiers;
        }

        public IList<IReceiptModifier> GetActiveReceiptModifiers(Receipts receipts, IModifierAcceptorAssistant barcodeAssistant, IList<IDiscountBarCode> manualDisplay)
        {
            NonFiscalReceiptConfiguration configuration = NonFiscalReceiptConfiguration.FromStaticItems(user.Point.StaticItems);
            if (connection == null) connection = new SqlConnection(connectionString);
            if (connection.State != ConnectionState.Open) connection.Open();
            SqlCommand cmd = new SqlCommand("sp_PosGetIDAkcijaAktivnih", connection);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 60;
            cmd.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
            cmd.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = User.Point.Sector.Ptr;
            cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
            SqlDataAdapter adapter = new SqlDataAdapter(cmd);
            DataSet dataset = new DataSet();
            adapter.Fill(dataset);
            IList<IReceiptModifier> discounts = new List<IReceiptModifier>();
            // Promotion modifiers from the database come first and the fixed modifiers follow in
            // this order, so any order-dependent processing applies promotions before the built-in
            // ones.
            foreach (DataRow row in dataset.Tables[0].Rows)
                discounts.Add(GetReceiptModifier(receipts, row, barcodeAssistant, configuration, manualDisplay));
            discounts.Add(GetBarcodeTradeItemReceiptReceiptModifier(configuration));
            discounts.Add(GetLoyaltyDraftReceiptReceiptModifier());
            discounts.Add(GetDisplayMessageBarcodeReceiptModifier(discountReporter));
            discounts.Add(GetUnusedBarcodesReceiptModifier());
            discounts.Add(GetManualDiscountReportReceiptModifier(configuration));
            discounts.Add(GetExternalLoyaltyReceiptModifier(user.Point.StaticItems.GetString(StaticItemType.ExternalLoyaltyCaption), user.Point.StaticItems.GetString(StaticItemType.ExternalLoyaltyText)));
            discounts.Add(GetOnLineCardRedemptionReceiptModifier());
            discounts.Add(GetRecordAlmostExpiredDiscountDraftReceiptModifier());
            // The start-life modifier is optional; null means it is not configured or its item
            // could not be loaded.
            IReceiptModifier startLifeModifier = GetStartLifeReceiptModifier();
            if (startLifeModifier != null)
            {
                discounts.Add(startLifeModifier);
            }
            return discounts;
        }
        
        #region Private methods and properties

        private IReceiptModifier GetReceiptModifier(Receipts receipts, DataRow row, IModifierAcceptorAssistant barcodeAssistant, NonFiscalReceiptConfiguration configuration, IList<IDiscountBarCode> manualDisplay)
        {
            IReceiptModifier globalDiscountModifier;
            // TipAkcije selects the promotion kind; unknown types become a NullReceiptModifier, so
            // one unsupported row never removes the others from the list.
            switch (Convert.ToInt32(row["TipAkcije"]))
            {
                case 1:
                    /* MIX & MATCH */
                    globalDiscountModifier = GetMixMatchReceiptModifier(Convert.ToInt32(row["Fk_Akcije"]), configuration);
                    break;
                case 23:
                    globalDiscountModifier = GetCouponReceiptModifier(Convert.ToInt32(row["Fk_Akcije"]));
                    break;
                    
                case 33:
                    globalDiscountModifier = GetCouponPromoMessageOnScreenReceiptModifier(Convert.ToInt32(row["Fk_Akcije"]));
                    break;
                    
                case 3:
                    globalDiscountModifier = GetCouponsTradeItemsGroupReceiptModifier(receipts, Convert.ToInt32(row["Fk_Akcije"]));
                    break;

                case 4:
                    globalDiscountModifier = GetCouponsSingleTradeItemReceiptModifier(Convert.ToInt32(row["Fk_Akcije"]));
                    break;

                case 5:
                    globalDiscountModifier = GetCouponsDraftReceiptModifier(Convert.ToInt32(row["Fk_Akcije"]));
                    break;

                case 6:
                    globalDiscountModifier = GetLoyaltyDraftReceiptModifier(Convert.ToInt32(row["Fk_Akcije"]));
                    break;

                case 7:
                    globalDiscountModifier = GetLoyaltySingleTradeItemReceiptModifier(Convert.ToInt32(row["Fk_Akcije"]));
                    break;
                    
                case 12:
                    globalDiscountModifier = GetBillDiscountReceiptModifier(Convert.ToInt32(row["Fk_Akcije"]), configuration);
                    break;

                case 14:
                    globalDiscountModifier = GetConditionedDiscountReceiptModifier(Convert.ToInt32(row["Fk_Akcije"]));
                    break;
        
                case 15:
                    globalDiscountModifier = GetConditionedDiscountByGroup(Convert.ToInt32(row["Fk_Akcije"]), configuration);
                    break;

                case 21:
                    // These cases read "FK_Akcije" while the others read "Fk_Akcije". DataRow
                    // column lookup tolerates case differences when no exact match exists, so both
                    // resolve to the same column.
                    globalDiscountModifier = GetBarcodeBillDiscountReceiptModifier(Convert.ToInt32(row["FK_Akcije"]), barcodeAssistant, configuration, manualDisplay);
                    break;

                case 22:
                    globalDiscountModifier = GetBarcodeTradeItemReceiptModifier(Convert.ToInt32(row["FK_Akcije"]), manualDisplay);
                    break;

                case 30:
                    globalDiscountModifier = GetBarcodeTradeItemChoiceReceiptModifier(Convert.ToInt32(row["FK_Akcije"]), receipts, configuration);
                    break;

                case 32:
                    globalDiscountModifier = GetBarcodeTradeItemFinalPriceReceiptModifier(Convert.ToInt32(row["FK_Akcije"]), receipts, configuration);
                    break;

                case 41:
                    globalDiscountModifier = GetBarcodeTradeItemQuantityReceiptModifier(Convert.ToInt32(row["FK_Akcije"]), manualDisplay);
                    break;

                case 42:
                    globalDiscountModifier = GetTradeItemQuantityDiscountReceiptModifier(Convert.ToInt32(row["FK_Akcije"]), configuration);
                    break;

                default:
                    globalDiscountModifier = new NullReceiptModifier();
                    break;
            }
            return globalDiscountModifier;
        }

        private IReceiptModifier GetRegularDiscountReceiptModifier(NonFiscalReceiptConfiguration configuration)
        {
            // The final argument enables model discount display only when the static item value is
            // exactly 3.
            return new RegularDiscountReceiptModifier(
                                                    loyaltyComparator,
                                                    user.Point.Sector.DiscountNonFiscalReceipt,
                                                    user.Point.Sector.Unit.CurrencyDisplayShortName, configuration,
                                                    user.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.EnableModelDiscountDisplayOnItemFiscalCG) == 3);
        }

        private IReceiptModifier GetStartLifeReceiptModifier()
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting GetStartLifeReceiptModifier");
            }
            IHostConfigurations startLifeStartConfiguration = new StartLifeConfigurations(user.Point.StaticItems);
            // The configuration is registered before lookup so GetHostConfiguration can find the
            // LifeStart entry.
            hostConfigurationCollection.AddDataTypeConfiguration(startLifeStartConfiguration);
            HostConfiguration startLifeConfiguration = hostConfigurationCollection.GetHostConfiguration(HostConfigurationType.LifeStart);
            if (!startLifeConfiguration.Validated)
            {
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("Getting GetStartLifeReceiptModifier ==> null generated.");
                }
                return null;
            }
            ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
            ReceiptItem item = ReceiptObjectsFactory.Instance.CreateItem();
            // Loads the item named by the configuration's Args, which must convert to an integer
            // or this throws. Any Errors result disables the modifier instead of failing the
            // receipt.
            Errors error = Record(record, item, 12, Convert.ToInt32(startLifeConfiguration.Args), null, 0);
            if (error != null)
            {
                if (Logger.Log.IsWarnEnabled)
                {
                    Logger.Log.Warn("Getting GetStartLifeReceiptModifier ==> Error on Record method ==> " + error.Message);
                }
                return null;
            }
            // The draft covers quantity 1 at the item's already discounted fiscal price.
            DraftItem draft = new DraftItem(record.Ptr, record.Fiscal, 1, record.Fiscal.Price, 0, record.Ean, record.Tariff, record.Flags, DateTime.Now, 0, DateTime.MinValue);
            draft.OriginOff = 125;
            return new StartLifeReceiptModifier(this,
                                                draft,
                                                getCountDiscountPerformer,
                                                getStringBufferPerformer);
        }

        #endregion
    }
}
