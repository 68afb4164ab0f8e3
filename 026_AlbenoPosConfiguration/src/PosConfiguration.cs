/*
 * Holds the whole configuration of one point-of-sale terminal: scalar settings such as the
 * terminal number and modes, plus one object per device or subsystem section. Subconfiguration
 * readers fill the sections and writers turn them back into a flat key-to-text map, so every
 * stored property is a plain getter and setter with no checks. All sections except the printer
 * start as null, and the writers shown skip a null section. The printer starts as a fiscal printer
 * object, and the connection string is derived from the express flag rather than stored.
 */
using System;


namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// PosConfiguration
    /// </summary>
    class PosConfiguration : IPosConfiguration
    {
        /// <summary>
        /// Backing fields, one per stored property. Reference fields stay null until a reader or
        /// caller assigns them.
        /// </summary>
        int posNumber;
        PosModeType mode;
        ShutdownType shutdown;
        SessionCloseType sessionClose;
        SplitType split;
        Boolean localDatabaseExpress;
        QuantityWeightBarcodeType quantityWeightBarcodes;
        Boolean reprintDisplay;
        String licenseServer;
        IEftConfiguration eft;
        IPrinterConfiguration printer;
        IServerConfiguration server;
        ISerialPortReaderConfiguration readerPrimary;
        ISerialPortReaderConfiguration readerSecondary;
        ISerialPortReaderConfiguration readerQR;
        IInternalCardsConfiguration internalCards;
        IScaleConfiguration scale;
        ICheckoutScaleConfiguration checkoutScale;
        IKposConfiguration kpos;
        IWposConfiguration wpos;
        ISposConfiguration spos;
        IWinServiceConfiguration winservice;
        ILocalPathStarterExeption localpathstarterexeption;
        ISCOConfiguration scoConfiguration;
        Boolean secondaryDisplay;
        IEpSignalConfiguration epSignalConfiguration;

        public PosConfiguration()
        {
            // The non-null default matters because the printer writer reads Printer.Name without
            // checking for null. The printer reader replaces this object with one of the kind the
            // registry reports.
            this.printer = new FiscalPrinterConfiguration();
        }

        #region IPosConfiguration Members

        public Int32 PosNumber
        {
            get { return posNumber; }
            set { posNumber = value; }
        }

        public PosModeType Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        public ShutdownType Shutdown
        {
            get { return shutdown; }
            set { shutdown = value; }
        }

        public SessionCloseType SessionClose
        {
            get { return sessionClose; }
            set { sessionClose = value; }
        }

        public SplitType Split
        {
            get { return split; }
            set { split = value; }
        }

        public Boolean LocalDatabaseExpress
        {
            get { return localDatabaseExpress; }
            set { localDatabaseExpress = value; }
        }

        /// <summary>
        /// Read-only and computed on every call. The express flag chooses between two fixed strings
        /// that differ only in the data source: the local named express instance when true, the
        /// default local instance when false. Both use the same catalog and login.
        /// </summary>
        public String LocalDatabaseConnectionString
        {
            get
            {
                if (this.localDatabaseExpress)
                {
                    return "data source=.\\sqlexpress;initial catalog=hubie_pos;user id=posnet;password=DB_PASSWORD_PLACEHOLDER";
                }
                else
                {
                    return "data source=.;initial catalog=hubie_pos;user id=posnet;password=DB_PASSWORD_PLACEHOLDER";
                }
            }
        }

        public QuantityWeightBarcodeType QuantityWeightBarcodes
        {
            get { return quantityWeightBarcodes; }
            set { quantityWeightBarcodes = value; }
        }

        public Boolean ReprintDisplay
        {
            get { return reprintDisplay; }
            set { reprintDisplay = value; }
        }

        public Boolean SecondaryDisplay
        {
            get { return secondaryDisplay; }
            set { secondaryDisplay = value; }
        }

        public String LicenseServer
        {
            get { return licenseServer; }
            set { licenseServer = value; }
        }

        /// <summary>
        /// Eft stays null unless assigned, and its writer then adds no EFT entries.
        /// </summary>
        public IEftConfiguration Eft
        {
            get { return eft; }
            set { eft = value; }
        }

        /// <summary>
        /// May hold any printer kind; the printer writer casts it back to the interface that
        /// matches the registry's kind for Printer.Name.
        /// </summary>
        public IPrinterConfiguration Printer
        {
            get { return printer; }
            set { printer = value; }
        }

        public IServerConfiguration Server
        {
            get { return server; }
            set { server = value; }
        }

        public IEpSignalConfiguration EpSignal
        {
            get { return this.epSignalConfiguration; }
            set { this.epSignalConfiguration = value; }
        }

        public ISerialPortReaderConfiguration ReaderPrimary
        {
            get { return readerPrimary; }
            set { readerPrimary = value; }
        }

        public ISerialPortReaderConfiguration ReaderSecondary
        {
            get { return readerSecondary; }
            set { readerSecondary = value; }
        }

        public ISerialPortReaderConfiguration ReaderQR
        {
            get { return readerQR; }
            set { readerQR = value; }
        }

        /// <summary>
        /// The internal cards, Kpos and local path sections are created by their readers before the
        /// scan, so after reading they are non-null even when the map had no matching keys.
        /// </summary>
        public IInternalCardsConfiguration InternalCards
        {
            get { return internalCards; }
            set { internalCards = value; }
        }

        public IScaleConfiguration Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public ICheckoutScaleConfiguration CheckoutScale
        {
            get { return checkoutScale; }
            set { checkoutScale = value; }
        }

        public IKposConfiguration Kpos
        {
            get { return this.kpos; }
            set { this.kpos = value; }
        }

        public IWposConfiguration Wpos
        {
            get { return this.wpos; }
            set { this.wpos = value; }
        }

        public ISposConfiguration Spos
        {
            get { return spos; }
            set { spos = value; }
        }

        public IWinServiceConfiguration Winservice
        {
            get { return this.winservice; }
            set { this.winservice = value; }
        }

        public ILocalPathStarterExeption LocalPathStarter
        {
            get { return localpathstarterexeption; }
            set { localpathstarterexeption = value; }
        }

        public ISCOConfiguration Sco
        {
            get { return scoConfiguration; }
            set { scoConfiguration = value; }
        }

        #endregion
    }
}
