/*
 * Setup used when no embassy flow applies: Execute succeeds at once with no dialog, no paid event
 * and the Embassy model.
 */
namespace Albeno.Pos.Hosts
{
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI;
    using Albeno.Pos.UI.Forms;
    
    class EmbassySetupNone : IEmbassySetup
    {
        public bool Execute(Master owner)
        {
            return true;
        }

        public EmbassySetupType SetupType
        {
            get { return EmbassySetupType.None; }
        }

        public bool PaidsEvent
        {
            get { return false; }
        }

        public EmbassiesNonFiscalModelConfiguration EmbassiesNonFiscalModel
        {
            get { return EmbassiesNonFiscalModelConfiguration.Embassy;}
        }

        /// <summary>
        /// Each read builds a new, empty proxy, so nothing set through one read is seen by the
        /// next.
        /// </summary>
        public PartnersProxy PartnersProxyGet 
        {
            get { return new PartnersProxy(); }
        }
    }
}
