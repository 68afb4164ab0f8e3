/*
 * Enumerations for point-of-sale configuration settings; they hold named constants only, and
 * PrinterType and PosConfigurationSubelementType are internal to the assembly.
 */
namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Unknown is value zero, so a default PrinterType reads as Unknown.
    /// </summary>
    internal enum PrinterType
    {
        Unknown,
        Fiscal,
        Thermal,
        ThermalSerial,
    }

    public enum ProtocolType
    {
        Base,
        Ncr,
        Epson,
        RawNoPrintData,
        RawNoPrintDataQrCode
    }

    public enum QuantityWeightBarcodeType
    {
        Amount,
        Quantity
    }

    public enum ScaleModelType
    {
        DigiDs980 // DIGI DS-980
    }

    public enum SessionCloseType
    {
        None,
        OpenDrawer,
        OpenDrawerAndPrintDocument
    }

    public enum ShutdownType
    {
        None,
        Ask,
        Force
    }

    public enum SplitType
    {
        None,
        Split
    }

    public enum ThermalPrinterPaperWidth
    {
        /// <summary>
        /// Casting to int gives 32 or 42, not 57 or 80; a default of zero matches neither member.
        /// </summary>
        Size57 = 32,
        Size80 = 42
    }

    public enum TrainingModeFiscalType
    {
        None,
        TrainingLite,
        TrainingFull
    }

    /// <summary>
    /// Values run in declaration order from Server as zero, so reordering changes stored numbers.
    /// </summary>
    internal enum PosConfigurationSubelementType
    {
        Server,
        EpSignal,
        Eft,
        FiscalPrinter,
        SerialPortPrimaryReader,
        SerialPortSecondaryReader,
        SerialPortQRReader,
        InternalCards,
        Scale,
        CheckoutScale,
        Kpos,
        Wpos,
        Spos,
        Winservice,
        LocalPathStarter,
        Sco
    }

    public enum PosModeType
    {
        TouchScreen,
        Keyboard
    }
}
