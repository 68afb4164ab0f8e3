using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Configurator.UI.Forms;

namespace Albeno.Pos.Configurator.Configurations
{
    /// <summary>
    /// Opens the extra settings of a printer type behind AuthorizationLogin, and colours their button by
    /// the last login.
    /// </summary>
    internal class AdditionalConfiguratorManager
    {
        private readonly ISystemConfigurationManager systemConfigurationManager;
        private AuthorizationLoginType logged = AuthorizationLoginType.None;

        public AdditionalConfiguratorManager(ISystemConfigurationManager systemConfigurationManager)
        {
            this.systemConfigurationManager = systemConfigurationManager;
        }

        public void Configure(AuthorizationLoginType type, IWin32Window owner)
        {
            using (AuthorizationLogin login = new AuthorizationLogin(type))
            {
                login.ShowDialog(owner);
                logged = login.Result;
            }

            if (logged == AuthorizationLoginType.VpfrConfiguration)
            {
                using (AdditionalConfigEsir esir = new AdditionalConfigEsir(new AdditionalConfigEsirManager(systemConfigurationManager)))
                {
                    esir.ShowDialog(owner);
                }
            }
        }

        public Color OnBackColor(AuthorizationLoginType type)
        {
            return type != AuthorizationLoginType.None && type == logged ? Color.PaleGreen : SystemColors.Control;
        }
    }
}
