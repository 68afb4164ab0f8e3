/*
 * Reports a service's state for display. RefreshState maps the AttentionService result to a
 * FlagStateType but does not store it, so a caller must assign it to FlagState before TagDisplay
 * reflects it.
 */
using Albeno.Pos.Devices;
using ESIR_API;

namespace Albeno.Pos.UI.Controls
{
    class DisplayLpfrInfo : IDisplayServiceInfo
    {
        #region IDisplayServiceInfo

        public string TagDisplay
        {
            get
            {
                // Both True and None get the checked symbol; only False gets the unchecked one.
                return
                    (FlagState == FlagStateType.False ? DisplaySymbols.NotCheckedResultListFlag : DisplaySymbols.CheckedResultListFlag) +
                    string.Format("{0}-PFR", FiscalHelperSrbStatus.GetSDCTypeFlag());
            }
        }

        public FlagStateType FlagState { get; set; }

        public FlagStateType RefreshState()
        {
            try
            {
                ESIR_API.Errors er = ESIR_API.Configuration.AttentionService(ErrorType.FDE);
                // A null error result means True, any error object means False, and an exception
                // means None.
                return er == null ? FlagStateType.True : FlagStateType.False;
            }
            catch
            {
                return FlagStateType.None;
            }
        }

        #endregion IDisplayServiceInfo
    }
}
