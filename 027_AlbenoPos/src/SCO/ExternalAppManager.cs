/*
 * Builds the configurator for an external application hosted in a parent window. The given path is
 * used with the generic message set. A non-empty "ncr.client.path" setting replaces both the path
 * and the message set, using NcrExternalAppSetup instead.
 */
using System;

namespace Albeno.Pos.SCO
{
    internal class ExternalAppManager
    {
        private const string clientPath = "ncr.client.path";

        internal IExternalAppConfigurator Create(IntPtr hWndNewParent, string globalPath)
        {
            string fullPath = string.Empty;
            IExternalAppSetup externalAppSetup = new ExternalAppSetup();

            if (!string.IsNullOrEmpty(globalPath))
            {
                fullPath = globalPath;
            }

            String ncrclientpath = Setup.Get(clientPath, "");

            if (!string.IsNullOrEmpty(ncrclientpath))
            {
                fullPath = ncrclientpath;
                externalAppSetup = new NcrExternalAppSetup();
            }

            return new ExternalAppSetupConfigurator(hWndNewParent, fullPath, externalAppSetup);
        }
    }
}
