/*
 * Three int enums: StaticItemTable, StaticItemTableType and StaticItemType, the last being a long
 * list of named keys. Any cast, comparison or stored value sees only the number, so a member can
 * be renamed freely, but changing its number changes which value it matches. Members are not
 * listed in numeric order, so declaration order carries no meaning.
 */
namespace Albeno.Pos.Hosts;

    /// <summary>
    /// Null is -1, but default(StaticItemTable) and any unset field are 0, which names no member,
    /// so a test for Null does not catch an uninitialized value.
    /// </summary>
    internal enum StaticItemTable
    {
        // internal use only.
        Null = -1,
        /// <summary>
        /// These codes share StaticItemType's numeric range without colliding. 8504 falls between
        /// SeniorCardGetCardMethod (8503) and SeniorCardTimeoutMs (8505), and 8562 follows
        /// PrintTextAsQrCodeSuperCardSlip (8561).
        /// </summary>
        SeniorCardToken = 8504,
        PrintAdditionalTextSuperCardSlip = 8562,
        EnableCouponsOnPrompt = 8744,
        PrintCustomFooterTextPosTransactionSlip = 9143
    }

    /// <summary>
    /// Table is 1 and StringConcat is 2, so the default value 0 names neither.
    /// </summary>
    internal enum StaticItemTableType
    {
        // internal use only.
        Table = 1,
        StringConcat = 2,
    }

    /// <summary>
    /// C# accepts two members with the same number. They then compare equal and ToString may return
    /// either name, so each new key needs a number not already used here.
    /// </summary>
    internal enum StaticItemType
    {
        
        /// <summary>
        /// The DisableReport keys run from 3798 to 3804 without gaps, and
        /// ConditionedDiscountByGroups is at 3942. DisableDepositControl (3831) lies numerically
        /// inside that span although it is listed after it.
        /// </summary>
        DisableReportMixMatch = 3798,
        DisableReportManualDiscount = 3799,
        DisableReportRegularDiscount = 3800,
        DisableReportBillDiscount = 3801,
        DisableReportBarcodeTradeItem = 3802,
        DisableReportBarcodeTradeItemChoice = 3803,
        DisableReportBarcodeBill = 3804,
        DisableReportConditionedDiscountByGroups = 3942,
        DisableDepositControl = 3831,

        ExternalLoyaltyText = 3943,
        ExternalLoyaltyCaption = 3970,
        PartnerSearchByInternalCard = 3971,
        PartnerSolvencyValidation = 3972,

        EftLoginRepeat = 4020,

        MaximalInvoiceValidityDays = 4024,

        UnconditionalServerWorkRegistrationCheck = 4027,

        EnableReportCummulativeDiscount = 4058,

        EnableDocumentPrintingViaWindowsService = 4059,
        AutomaticUpdateSourceFolder = 4139,
        AutomaticUpdateDestinationFolder = 4140,

        EnableAdditionalSlipPreview = 4196,

        DisableReceiptRecovery = 4288,

        EnableLoyaltyCardActivation = 4352,

        EnableFiscalPrintImportedDocuments = 4363,

        EnableBannedItemsCarderCheck = 4388,

        EnableReplenish = 4404,

        EnableSelfScan = 4405,

        EnableDataBaseUpdateWhenAutomaticUpdate = 4406,

        DisplayChangeLabelTimer = 4458,

        DisplayItemNameOnFiscalPrinterFormat = 4564,

        RefreshOnDiscounts = 4733,

        DifferentItemTypesOnReceipt = 4831,

        EnableUtilityBillPayment = 5139,

        EnableModelDiscountDisplayOnItemFiscalCG = 5140,

        EnableAutomaticDepozitOutOnSessionOff = 5141,

        /// <summary>
        /// Four consecutive keys, 5407 to 5410, for the web loyalty user name, password, test flag
        /// and timeout.
        /// </summary>
        LoyaltyCardWebUserName = 5407,
        LoyaltyCardWebPassword = 5408,
        LoyaltyCardWebIsTest = 5409,
        LoyaltyCardWebTimeout = 5410,

        EmbassiesNonFiscalReceipt = 5415,

        ModelBacksNI = 5212,

        BacksFiscalDepositModel = 5418,

        PaymentAdditionalUI = 5422,

        EnableLoyaltyPriceCheck = 5636,

        GiftCard = 5626,

        DisableFiscalOnTimesMethod = 5628,

        EnableWPosDocument2ReceiptLink = 5752,

        EnableOpenDrawerAuthorization = 6067,

        TransactionRoundTotalOnCloseReceipt = 6070,

        NumberOfHoldReceiptsAllowed = 6109,

        LoyaltyServicePath = 6150,

        LocalPasswordCalculatorModel = 6168,

        ControlDecimalCountOnItems = 6255,

        FinishReceiptFromPaymentCollectionAuto = 6643,

        EnableButtonSnizenoRinfuz = 6660,

        InstantPaymentServiceTimeout = 6661,

        EnableAutomaticPackagingCharge = 6654,

        EnablePromptSpanLog = 6644,

        /// <summary>
        /// The VirtualReceipt keys 6889 to 6892 are consecutive, while
        /// VirtualReceiptGenerateOffLine stands apart at 6981.
        /// </summary>
        VirtualReceiptURL = 6889,

        VirtualReceiptToken = 6890,

        VirtualReceiptTimeout = 6891,

        VirtualReceiptHDDpath = 6892,

        CashAccountPrintModel = 6935,

        EnableLogTimeline = 6962,

        EnableGoodsReplacementOnBacks = 6943,

        VirtualReceiptGenerateOffLine = 6981,

        SendToLoyaltyServiceReceiptItemsWithDiscount = 7137,

        EnableEcrModeManualCardSelection = 7168,

        // Read by EftPaymentEcrMode (how the ECR mode text of the payment methods is parsed); the
        // source names no number for it, so it takes a free key after the last one.
        PurchaseWithCashBackParseModel = 9399,

        DefaultDepositAmountFiscalization = 7251,

        UsbFlashPartitionForBackUp = 7252,

        HddFolderForBackUp = 7253,

        FiscalizationServicePath = 7255,

        FiscalizationDepozitOutHourAllowed = 7304,

        EnableBarCodeExitPrintOnSco = 7455,

        VirtualBasketUserName = 7590,

        VirtualBasketPassword = 7591,

        IdPartnerViaMpc = 7140,

        DisableForcedDepositWithDraw = 7684,

        AdvancedPaymentId = 7733,

        PrintXReportSessionOff = 7839,

        DisableAdvanceFiscalization = 7845,

        VoidAllDialogEnabled = 7892,

        /// <summary>
        /// The ProfitApp user name, password, URL and timeout take 7909 to 7912, and ProfitAppModel
        /// is 8023.
        /// </summary>
        ProfitAppUserName = 7909,

        ProfitAppPassWord = 7910,

        ProfitAppUrl = 7911,

        ProfitAppTimeout = 7912,

        ProfitAppModel = 8023,

        EnableBonitet = 8082,

        /// <summary>
        /// At 1327 this key sits far below every other key here, and it is not adjacent to
        /// EnableBonitet at 8082.
        /// </summary>
        IpWebServiceBonitet = 1327,

        ResetCounterOnNewFiscalYearTreshold = 8060,

        OpenSessionLogin = 8094,

        /// <summary>
        /// The StartLife keys span 8252 to 8257 but are listed with the URL first. UserName (8252)
        /// and Password (8253) are the lowest.
        /// </summary>
        StartLifeUrl = 8254,

        StartLifeUserName = 8252,

        StartLifePassword = 8253,

        StartLifeTimeout = 8255,

        StartLifeIdUsluga = 8256,

        StartLifeChainId = 8257,

        LoyaltyCardActivateNewModel = 8340,

        EnableBuyerIdSelector = 8389,

        EnableClockDisplay = 8399,

        GratisReceiptAsRegularWithGift = 8433,

        SpecialCharactersOnPrompt = 8490,

        /// <summary>
        /// The SeniorCard keys are 8501, 8502, 8503 and 8505. 8504 is taken by
        /// StaticItemTable.SeniorCardToken.
        /// </summary>
        SeniorCardModel = 8501,

        SeniorCardAddress = 8502,

        SeniorCardGetCardMethod = 8503,

        /// <summary>
        /// Among the timeout keys, only this one and ReplicatorTimeoutMs carry an Ms suffix.
        /// </summary>
        SeniorCardTimeoutMs = 8505,

        AllowLoyaltyDiscountOnPartners = 8507,

        EnableExternalAppInvoke = 8522,

        EnableSeniorCardOnPrompt = 8523,
        PrintTextAsQrCodeSuperCardSlip = 8561,

        DisableSuperCardReport = 8594,

        EnableBuyerIdOnCompanyCards = 8727,

        EnableSearchItemByRights = 8747,

        EnablePosTerminalArchive = 8784,

        EnableDiscountCouponActivation = 8844,

        PrintSingleSlipViaPrinterPosTerminal = 8847,

        SuperCardServiceVersion = 8890,

        AllowModifiersEqualPriceDiscount = 8945,
        /// <summary>
        /// The Replicator keys run from 8949 to 8952: address, insert method, authorization key and
        /// timeout.
        /// </summary>
        ReplicatorAddress = 8949,

        ReplicatorInsertMethod = 8950,

        ReplicatorAuthorizationKey = 8951,

        ReplicatorTimeoutMs = 8952,

        AmountCurrencyCode = 8999,

        EnableMessageUsedCouponsViaService = 9009,

        EnableDialogOnPluCodeViaPrompt = 9010,

        PosTerminalEftAnalyticsModel = 9084,

        EnablePosTerminalEftEventMessage = 9231,

        EnableRealTimeDiscount = 9267,

        ModelButtonReceiptListLayout = 9284,

        EnableAutomaticLogOffInactivity = 9290,

        EnableDocReferenceWebShopProformaInvoice = 9396,

        // The two keys below are read by Master (fiscal retry on error 349, SCO cover handling);
        // the source names no number for them, so they take the next free keys.
        FiscalMaxAttempts = 9397,

        EnableScoCoverHandle = 9398,

        // Read by UnusedBarcodesPolicyManager (whether the till shows the coupons left unused on a
        // bill); the source names no number for it, so it takes a free key.
        HideUnusedBarcodeInfo = 9400,
    }
