/*
 * Checker returned by SeniorCardFactory for the Null and OffLine models: GetStatus logs a debug
 * line and reports no error, and Model is Null.
 */
using Albeno.Pos.SCO;

namespace Albeno.Pos.ApiComponent
{
    internal class SeniorCardNull : ISeniorCard
    {
        public Errors GetStatus(string card)
        {
            OnLogger.OnDebugLog("SeniorCardNull, GetStatus returned null");
            return null;
        }

        public SeniorCardModel Model
        {
            get
            {
                return SeniorCardModel.Null;
            }
        }
    }
}
