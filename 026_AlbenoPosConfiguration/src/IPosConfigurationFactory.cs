/*
 * Creates a new top-level POS configuration and a new object for each of its sections.
 * Subconfiguration readers, such as the Wpos and WinService readers, call it to replace their
 * section with a fresh instance before filling that section from stored values. Printers have
 * three creators (fiscal, thermal and thermal serial), and the server creator is the only one that
 * takes an argument.
 */
namespace Albeno.Pos.Configuration
{
    internal interface IPosConfigurationFactory
    {
        IPosConfiguration Create();

        IFiscalPrinterConfiguration CreateFiscalPrinter();

        IThermalPrinterConfiguration CreateThermalPrinter();

        IThermalPrinterSerialConfiguration CreateThermalPrinterSerial();

        IEftConfiguration CreateEft();

        IServerConfiguration CreateServer(string serverConfigurationTypes);

        IEpSignalConfiguration CreateEpSignal();

        ISerialPortReaderConfiguration CreateReader();

        IInternalCardsConfiguration CreateInternalCards();

        IScaleConfiguration CreateScale();

        ICheckoutScaleConfiguration CreateCheckoutScale();

        IKposConfiguration CreateKpos();

        IWposConfiguration CreateWpos();

        ISposConfiguration CreateSpos();

        IDisplayConfiguration CreateDisplay();

        IWinServiceConfiguration CreateWinService();

        ILocalPathStarterExeption CreateLocalPathStarterExeption();

        ISCOConfiguration CreateSCO();
    }
}
