/*
 * Shortens item names longer than 50 characters to their first 50; shorter names pass unchanged.
 */
namespace Albeno.Pos.Devices
{
    class OnLineFiscalItem2Mne : IOnLineFiscalItem2Service
    {
        public string GetName(string fiscaItemName)
        {
            if (fiscaItemName.Length > 50)
            {
                return fiscaItemName.Substring(0, 50);
            }
            return fiscaItemName;
        }
    }
}
