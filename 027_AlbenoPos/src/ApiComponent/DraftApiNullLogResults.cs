/*
 * Does nothing except write a warning, when warnings are enabled, recording that it was called.
 */
using log4net;

namespace Albeno.Pos.ApiComponent
{
    internal class DraftApiNullLogResults : IDraftApiRequestLogResults
    {
        public void LogResults()
        {
            if (Logger.Log.IsWarnEnabled)
            {
                Logger.Log.Warn("Exectuting LogResult method On DraftApiNullLogResults.");
            }
        }
    }
}
