/*
 * Stores configuration values keyed by StaticItemType and reads them back as bool, string or int,
 * refusing any read whose requested type does not match a fixed per-key registry. The constructor
 * builds that registry once, while the entries themselves are added through the inherited
 * dictionary members. Each getter first calls ValidateDataType, then returns a default (false,
 * null or 0) when the key has no entry, and otherwise converts the entry's Value text. Boolean
 * reads also pass through SCO.Configuration before they are returned.
 */
using System.Collections.Generic;
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    /// <summary>
    /// Inherits every Dictionary member, so callers fill and change entries with Add or the
    /// indexer; the stored text is not checked against its registered type until a getter converts
    /// it.
    /// </summary>
    class StaticItemsCollection : Dictionary<StaticItemType, StaticItem>
    {
        /// <summary>
        /// Maps each known key to the one getter kind allowed for it. It is filled only in the
        /// constructor and read only by ValidateDataType. A key missing here can still be stored in
        /// the collection, but it can never be read through the getters.
        /// </summary>
        private IDictionary<StaticItemType, StaticItemDataType> dataTypes;

        public StaticItemsCollection()
        {
            // The registry must exist before any getter runs; without it, ValidateDataType would
            // throw NullReferenceException on the first read.
            InitializeDataTypes();
        }

        private void InitializeDataTypes()
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so listing the same key
            // twice below would make every construction fail; each key must appear exactly once.
            dataTypes = new Dictionary<StaticItemType, StaticItemDataType>();

            // Report switches registered as Boolean; they read as true only when the stored text
            // is exactly "1".
            dataTypes.Add(StaticItemType.DisableReportMixMatch, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.DisableReportManualDiscount, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.DisableReportRegularDiscount, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.DisableReportBillDiscount, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.DisableReportBarcodeTradeItem, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.DisableReportBarcodeTradeItemChoice, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.DisableReportBarcodeBill, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.DisableReportConditionedDiscountByGroups, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.DisableDepositControl, StaticItemDataType.Boolean);
            // String keys are returned by GetString exactly as stored, with no trimming or
            // parsing.
            dataTypes.Add(StaticItemType.ExternalLoyaltyText, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.ExternalLoyaltyCaption, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.PartnerSearchByInternalCard, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.PartnerSolvencyValidation, StaticItemDataType.Boolean);
            // Integer keys go through Convert.ToInt32, so their stored text must be a whole number
            // in Int32 range; for example, "3" yields 3.
            dataTypes.Add(StaticItemType.EftLoginRepeat, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.MaximalInvoiceValidityDays, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.UnconditionalServerWorkRegistrationCheck, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.EnableReportCummulativeDiscount, StaticItemDataType.Boolean);
            // The registered type decides the getter, whatever the name suggests: this key is
            // String, so GetString reads it and returns raw text rather than a flag.
            dataTypes.Add(StaticItemType.EnableDocumentPrintingViaWindowsService, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.AutomaticUpdateSourceFolder, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.AutomaticUpdateDestinationFolder, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.EnableAdditionalSlipPreview, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.DisableReceiptRecovery, StaticItemDataType.Boolean);
            // This key is registered as Integer, so it is read with GetInteger, and calling
            // GetBoolean on it throws InvalidStaticItemDataType.
            dataTypes.Add(StaticItemType.EnableLoyaltyCardActivation, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EnableFiscalPrintImportedDocuments, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.EnableBannedItemsCarderCheck, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.EnableReplenish, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.EnableSelfScan, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EnableDataBaseUpdateWhenAutomaticUpdate, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.DisplayChangeLabelTimer, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.DisplayItemNameOnFiscalPrinterFormat, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.RefreshOnDiscounts, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.DifferentItemTypesOnReceipt, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EnableUtilityBillPayment, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.EnableModelDiscountDisplayOnItemFiscalCG, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EnableAutomaticDepozitOutOnSessionOff, StaticItemDataType.Integer);
            // The user name and password keys are plain String entries; GetString hands back the
            // stored text unchanged.
            dataTypes.Add(StaticItemType.LoyaltyCardWebUserName, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.LoyaltyCardWebPassword, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.LoyaltyCardWebIsTest, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.LoyaltyCardWebTimeout, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EmbassiesNonFiscalReceipt, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.ModelBacksNI, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.BacksFiscalDepositModel, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.PaymentAdditionalUI, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.GiftCard, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.DisableFiscalOnTimesMethod, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.EnableLoyaltyPriceCheck, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EnableWPosDocument2ReceiptLink, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.EnableOpenDrawerAuthorization, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.TransactionRoundTotalOnCloseReceipt, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.NumberOfHoldReceiptsAllowed, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.LoyaltyServicePath, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.LocalPasswordCalculatorModel, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.ControlDecimalCountOnItems, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.FinishReceiptFromPaymentCollectionAuto, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.EnableButtonSnizenoRinfuz, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.InstantPaymentServiceTimeout, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EnableAutomaticPackagingCharge, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EnablePromptSpanLog, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.VirtualReceiptURL, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.VirtualReceiptToken, StaticItemDataType.String);
            // Timeout keys are Integer entries; the code attaches no unit to them, and the number
            // is passed on as stored.
            dataTypes.Add(StaticItemType.VirtualReceiptTimeout, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.VirtualReceiptHDDpath, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.CashAccountPrintModel, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EnableLogTimeline, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.EnableGoodsReplacementOnBacks, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.VirtualReceiptGenerateOffLine, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.SendToLoyaltyServiceReceiptItemsWithDiscount, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EnableEcrModeManualCardSelection, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.DefaultDepositAmountFiscalization, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.UsbFlashPartitionForBackUp, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.HddFolderForBackUp, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.FiscalizationServicePath, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.FiscalizationDepozitOutHourAllowed, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EnableBarCodeExitPrintOnSco, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.VirtualBasketUserName, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.VirtualBasketPassword, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.IdPartnerViaMpc, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.DisableForcedDepositWithDraw, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.AdvancedPaymentId, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.PrintXReportSessionOff, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.DisableAdvanceFiscalization, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.VoidAllDialogEnabled, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.ProfitAppUserName, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.ProfitAppPassWord, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.ProfitAppUrl, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.ProfitAppTimeout, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.ProfitAppModel, StaticItemDataType.Integer);
            // A Boolean switch paired with the String address on the next line; each must be read
            // with its own getter.
            dataTypes.Add(StaticItemType.EnableBonitet, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.IpWebServiceBonitet, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.ResetCounterOnNewFiscalYearTreshold, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.OpenSessionLogin, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.StartLifeUrl, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.StartLifeUserName, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.StartLifePassword, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.StartLifeTimeout, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.StartLifeIdUsluga, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.StartLifeChainId, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.LoyaltyCardActivateNewModel, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.EnableBuyerIdSelector, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.EnableClockDisplay, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.GratisReceiptAsRegularWithGift, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.SpecialCharactersOnPrompt, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.SeniorCardModel, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.SeniorCardAddress, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.SeniorCardGetCardMethod, StaticItemDataType.String);
            // The Ms suffix is only part of the name; GetInteger returns the stored number without
            // any scaling.
            dataTypes.Add(StaticItemType.SeniorCardTimeoutMs, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.AllowLoyaltyDiscountOnPartners, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.EnableExternalAppInvoke, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.EnableSeniorCardOnPrompt, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.PrintTextAsQrCodeSuperCardSlip, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.DisableSuperCardReport, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.EnableBuyerIdOnCompanyCards, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.EnableSearchItemByRights, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.EnablePosTerminalArchive, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.EnableDiscountCouponActivation, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.PrintSingleSlipViaPrinterPosTerminal, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.SuperCardServiceVersion, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.AllowModifiersEqualPriceDiscount, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.ReplicatorAddress, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.ReplicatorInsertMethod, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.ReplicatorAuthorizationKey, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.ReplicatorTimeoutMs, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.AmountCurrencyCode, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EnableMessageUsedCouponsViaService, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.EnableDialogOnPluCodeViaPrompt, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.PosTerminalEftAnalyticsModel, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EnablePosTerminalEftEventMessage, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.EnableRealTimeDiscount, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.ModelButtonReceiptListLayout, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EnableAutomaticLogOffInactivity, StaticItemDataType.String);
            dataTypes.Add(StaticItemType.EnableDocReferenceWebShopProformaInvoice, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.FiscalMaxAttempts, StaticItemDataType.Integer);
            dataTypes.Add(StaticItemType.EnableScoCoverHandle, StaticItemDataType.Boolean);
            dataTypes.Add(StaticItemType.HideUnusedBarcodeInfo, StaticItemDataType.Boolean);
            // Last registration. A new StaticItemType needs its own line in this method before any
            // getter can read it; otherwise ValidateDataType rejects it.
            dataTypes.Add(StaticItemType.PurchaseWithCashBackParseModel, StaticItemDataType.Integer);
        }

        /// <summary>
        /// Davanje vrednosti static itema
        /// kao bool
        /// </summary>
        public bool GetBoolean(StaticItemType staticItem)
        {
            // Validation runs before the presence check, so a call with the wrong type throws even
            // when the key has no entry.
            ValidateDataType(staticItem, StaticItemDataType.Boolean);

            // A missing key yields false without consulting SCO.Configuration.
            if (!this.ContainsKey(staticItem)) 
                return false;

			// Only the exact text "1" counts as true; "0", "true", " 1" or null all give false.
			// The parsed flag, such as true for "1", is then passed together with the key to
			// SCO.Configuration.ExcludeStaticItemInScoModeBool, and that call's result is what the
			// caller receives.
			return SCO.Configuration.ExcludeStaticItemInScoModeBool(staticItem, this[staticItem].Value == "1");   
        }

        /// <summary>
        /// Davanje vrednosti static itema
        /// kao string
        /// </summary>
        public string GetString(StaticItemType staticItem)
        {
            // Throws for any key not registered as String, even when an entry for it exists.
            ValidateDataType(staticItem, StaticItemDataType.String);

            // A missing key returns null, so callers that need a value must check for null.
            if (!this.ContainsKey(staticItem))
                return null;

            return this[staticItem].Value;
        }

        /// <summary>
        /// Davanje vrednosti static itema
        /// kao integer
        /// </summary>
        public int GetInteger(StaticItemType staticItem)
        {
            // Throws for any key not registered as Integer, for example when a Boolean switch is
            // read through this method.
            ValidateDataType(staticItem, StaticItemDataType.Integer);

            // A missing key returns 0, which callers cannot tell apart from a stored "0".
            if (!this.ContainsKey(staticItem))
                return 0;

            // Convert.ToInt32 on a string returns 0 for null. It throws FormatException for
            // non-numeric text such as "abc" or "1.5", and OverflowException for values beyond
            // Int32, such as "3000000000".
            return System.Convert.ToInt32(this[staticItem].Value);
        }        
        /// <summary>
        /// Validacija da li static item kojim se radi
        /// ima odredjeni tip koji treba da ima (da li je metoda koja rukuje
        /// tim item-om validna ili ne)
        /// </summary>
        /// <param name="staticItem">staticItem</param>
        /// <param name="dataType">dataType</param>
        public void ValidateDataType(StaticItemType staticItem, StaticItemDataType dataType)
        {
            // Throws both when the key was never registered and when it is registered under
            // another type; for example, GetString on EftLoginRepeat fails because that key is
            // Integer. The method is public, so callers can also run this check on their own
            // before reading.
            if (!dataTypes.ContainsKey(staticItem) ||
                dataTypes[staticItem] != dataType)
            {
                throw new
                    InvalidStaticItemDataType();
            }
        }
    }
}
