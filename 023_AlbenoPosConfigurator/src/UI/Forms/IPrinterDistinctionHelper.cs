using Albeno.Pos.Configuration;

namespace Albeno.Pos.Configurator.UI.Forms
{
    /// <summary>
    /// Tells which printer models the online fiscalization serves and which of its settings they show.
    /// </summary>
    interface IPrinterDistinctionHelper
    {
        bool Validated(IPrinterConfiguration printer);
        bool ValidatedFiscalizationType(IPrinterConfiguration printer);
        bool ValidatedTrainingMode(IPrinterConfiguration printer);
        bool ValidatedPaperSize(IPrinterConfiguration printer);
    }
}
