/*
 * Keys each individual setting that section readers and writers move between a configuration
 * object and its string dictionary. The converter factory also receives the key when it picks how
 * to parse or format that setting's string.
 */
namespace Albeno.Pos.Configuration
{
    internal enum PosConfigurationEntryType
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so inserting a member
        /// renumbers every member after it.
        /// </summary>
        PosNumber,
        PosMode,
        Shutdown,
        SessionClose,
        Split,
        Express,
        QuantityWeight,
        ReprintDisplay,
        LicenseServer,
        SecondaryDisplay,
        /// <summary>
        /// Server section keys.
        /// </summary>
        ServerType,
        ServerInstanceName,
        ServerLogon,
        ServerCompanyCode,
        ServerAgentIp,
        /// <summary>
        /// EpSignal section keys; each name matches an EpSignal interface property.
        /// </summary>
        Sifra_Preduzeca,
        Jezik_Id,
        DB_Server,
        DB_Username,
        DB_Password,
        Sifra_OJ,
        Broj_Kase,
        Ip_Adresa,
        Port,
        Interval_Slanja_Racuna,
        Interval_Provera_Konekcije,
        Interval_AgentBackup,
        TimeOutKonekcije,
        /// <summary>
        /// Printer keys, covering fields of the fiscal, thermal and thermal serial printer types.
        /// </summary>
        PrinterName,
        PrinterBaudRate,
        PrinterPort,
        PrinterPath,
        PrinterDisplayPort,
        FiskalizationService,
        ThermalPrinterPaperWidth,
        TrainingMode,
        ProtocolType,
        /// <summary>
        /// EFT keys.
        /// </summary>
        EftName,
        EftPort,
        EftInstallmentsCapability,
        EftLoginRepeat,
        EftTransactionTimeout,
        EftPrintFlag,
        EftLanCommunication,
        SerialPortReaderPort,
        SerialPortReaderBaudRate,
        InternalCardsServerUrl,
        InternalCardsHostname,
        InternalCardsValidMinutes,
        InternalCardsUseAlterTrack,
        ScaleModel,
        ScalePort,
        ScaleBaudRate,
        CheckoutScaleModel,
        CheckoutScalePort,
        CheckoutScaleWeighingScale,
        KposDepartmentCode,
        KposDiscountPercent,
        /// <summary>
        /// These three are the only keys that the Wpos reader and writer handle.
        /// </summary>
        WposHostname,
        WposDepartmentCode,
        WposAllowCoupons,
        SposHostname,
        SposDepartmentCode,
        /// <summary>
        /// These two are the only keys that the WinService reader and writer handle.
        /// </summary>
        WinServiceIp,
        WinServicePort,
        LocalPathStarterExeption,
        /// <summary>
        /// SCO section keys.
        /// </summary>
        PortScoMain,
        PortScoCancel,
        PortScoPosEvents,
        PortScoCancelPosEvents,
        ScoPassword,
        ScoModel,
        ScoBarCodeGateExitFormat
    }
}
