using System.Data.SqlClient;

namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Tags and their values that represent POS configuration.
    /// </summary>
    public interface IPosConfiguration
    {
        /// <summary>
        /// Gets or sets POS number.
        /// </summary>
        int PosNumber { get; set; }

        /// <summary>
        /// Gets or sets POS mode.
        /// </summary>
        PosModeType Mode { get; set; }

        /// <summary>
        /// Gets or sets POS shutdown.
        /// </summary>
        ShutdownType Shutdown { get; set; }

        /// <summary>
        /// Gets or sets session close type.
        /// </summary>
        SessionCloseType SessionClose { get; set; }

        /// <summary>
        /// Gets or sets split type.
        /// </summary>
        SplitType Split { get; set; }

        /// <summary>
        /// Gets or sets whether to use local database express.
        /// </summary>
        bool LocalDatabaseExpress { get; set; }

        /// <summary>
        /// Gets local database connection string.
        /// </summary>
        string LocalDatabaseConnectionString { get; }

        /// <summary>
        /// Gets or sets Quantity Weight barcodes.
        /// </summary>
        QuantityWeightBarcodeType QuantityWeightBarcodes { get; set; }

        /// <summary>
        /// Gets or sets Reprint Display options.
        /// </summary>
        bool ReprintDisplay { get; set; }

        /// <summary>
        /// Gets or sets Secondary Display option.
        /// </summary>
        bool SecondaryDisplay { get; set; }

        /// <summary>
        /// Gets or sets LicenseServer
        /// </summary>
        string LicenseServer { get; set; }



        /// <summary>
        /// Gets or sets EFT for card transactions.
        /// </summary>
        IEftConfiguration Eft { get; set; }

        /// <summary>
        /// Gets or sets fiscal printer.
        /// </summary>
        /// <remarks>Can store any of the printer configuration types.</remarks>
        IPrinterConfiguration Printer { get; set; }

        /// <summary>
        /// Gets or sets server connection.
        /// </summary>
        IServerConfiguration Server { get; set; }

        /// <summary>
        /// Gets or sets EpSignal app
        /// </summary>
        IEpSignalConfiguration EpSignal { get; set; }
                
        /// <summary>
        /// Gets or sets primary serial port barcode reader.
        /// </summary>
        ISerialPortReaderConfiguration ReaderPrimary { get; set; }

        /// <summary>
        /// Gets or sets secondary serial port barcode reader.
        /// </summary>
        ISerialPortReaderConfiguration ReaderSecondary { get; set; }

        /// <summary>
        /// Gets or sets QR serial port barcode reader.
        /// </summary>
        ISerialPortReaderConfiguration ReaderQR { get; set; }

        /// <summary>
        /// Gets or sets internal cards.
        /// </summary>
        IInternalCardsConfiguration InternalCards { get; set; }

        /// <summary>
        /// Gets or sets scale.
        /// </summary>
        IScaleConfiguration Scale { get; set; }

        /// <summary>
        /// Gets or sets checkout scale.
        /// </summary>
        ICheckoutScaleConfiguration CheckoutScale { get; set; }

        /// <summary>
        /// Gets or sets KIOSK POS configuration.
        /// </summary>
        IKposConfiguration Kpos { get; set; }

        /// <summary>
        /// Gets or sets Web POS configuration.
        /// </summary>
        IWposConfiguration Wpos { get; set; }

        /// <summary>
        /// Gets or sets SPOS configuration.
        /// </summary>
        ISposConfiguration Spos { get; set; }

        /// <summary>
        /// Gets or sets Winservice configuration.
        /// </summary>
        IWinServiceConfiguration Winservice { get; set; }

        /// <summary>
        /// Gets or sets the exeptions option
        /// </summary>
        ILocalPathStarterExeption LocalPathStarter { get; set; }

        /// <summary>
        /// Samoskenirajuca kasa konfiguracija
        /// </summary>
        ISCOConfiguration Sco { get; set; }
    }
}
