/*
 * Embassy setup contract: the setup type, the PaidsEvent flag, the non-fiscal model configuration,
 * a PartnersProxy, and Execute run against a Master form.
 */
namespace Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

    interface IEmbassySetup
    {
        EmbassySetupType SetupType { get; }
        bool PaidsEvent { get; }
        EmbassiesNonFiscalModelConfiguration EmbassiesNonFiscalModel { get; }

        PartnersProxy PartnersProxyGet { get; }

        bool Execute(Master owner);
    }
