using System;

namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Encapsulates the console manager responsible for managing POS configuration.
    /// </summary>
    /// <remarks>Implementations depend on different concrete types of configuration storage. Registered as a singleton instance in the container.</remarks>
    public interface IPosConfigurationManager
    {
        /// <summary>
        /// Gets the POS configuration if any.
        /// </summary>
        /// <returns>POS configuration or null if missing.</returns>
        /// <exception cref="InvalidOperationException">Thrown when configuration manager has been already initialized with a POS configuration.</exception>
        IPosConfiguration Get();

        /// <summary>
        /// Saves the POS configuration.
        /// </summary>
        /// <param name="configuration">POS configuration.</param>
        void Save(IPosConfiguration configuration);

        /// <summary>
        /// Creates the object that specifies settings for POS application.
        /// </summary>
        /// <returns>POS configuration.</returns>
        IPosConfiguration Create();

        /// <summary>
        /// Creates the object that specifies settings for an EFT for sending card transaction details to.
        /// </summary>
        /// <returns>EFT configuration.</returns>
        IEftConfiguration CreateEft();

        /// <summary>
        /// Creates the object that specifies settings for a fiscal printer.
        /// </summary>
        /// <param name="printerName">Printer name whose an instance is to be created.</param>
        /// <returns>Printer configuration.</returns>
        IPrinterConfiguration CreatePrinter(string printerName);

        /// <summary>
        /// Creates the object that specifies settings for a customer display.
        /// </summary>
        /// <returns>Customer display configuration.</returns>
        IDisplayConfiguration CreateDisplay();

        /// <summary>
        /// Creates the object that specifies settings for a server.
        /// </summary>
        /// <returns>Server configuration.</returns>
        IServerConfiguration CreateServer();

        /// <summary>
        /// Creates the object that specifies settings for EpSignal.
        /// </summary>
        /// <returns>EpSignal configuration.</returns>
        IEpSignalConfiguration CreateEpSignal();


        /// <summary>
        /// Creates the object that specifies settings for a serial port barcode reader.
        /// </summary>
        /// <returns>Serial port barcode reader configuration.</returns>
        ISerialPortReaderConfiguration CreateReader();

        /// <summary>
        /// Creates the object that specifies settings for stored internal shopping cards.
        /// </summary>
        /// <returns>Internal shopping cards server configuration.</returns>
        IInternalCardsConfiguration CreateInternalCards();

        /// <summary>
        /// Creates the object that specifies settings for a weighing scale.
        /// </summary>
        /// <returns>Weighing scale configuration.</returns>
        IScaleConfiguration CreateScale();

        /// <summary>
        /// Creates the object that specifies settings for a checkout scale.
        /// </summary>
        /// <returns>Checkout scale configuration.</returns>
        ICheckoutScaleConfiguration CreateCheckoutScale();

        /// <summary>
        /// Creates the object that specifies settings for a KIOSK POS.
        /// </summary>
        /// <returns>KIOSK POS configuration.</returns>
        IKposConfiguration CreateKpos();

        /// <summary>
        /// Creates the object that specifies settings for a Web POS.
        /// </summary>
        /// <returns>Web POS configuration.</returns>
        IWposConfiguration CreateWpos();

        /// <summary>
        /// Creates the object that specifies settings for a self POS service.
        /// </summary>
        /// <returns>Self POS service configuration.</returns>
        ISposConfiguration CreateSpos();

        /// <summary>
        /// Creates the object that specifies settings for a Winservice.
        /// </summary>
        /// <returns>Winservice configuration.</returns>
        IWinServiceConfiguration CreateWinService();

        /// <summary>
        /// Creates the object that specifies settings for a local path starter.
        /// </summary>
        /// <returns>Local path starter.</returns>
        ILocalPathStarterExeption CreateLocalPathStarterExeption();

        /// <summary>
        /// Samoskenirajuca kasa konfiguracija
        /// </summary>
        ISCOConfiguration CreateSCO();
    }
}
