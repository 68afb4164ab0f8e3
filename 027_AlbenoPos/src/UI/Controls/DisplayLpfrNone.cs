/*
 * Implements IDisplayServiceInfo with no content: the tag is always empty and RefreshState always
 * returns None.
 */
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Controls
{
    class DisplayLpfrNone : IDisplayServiceInfo
    {
        #region IDisplayServiceInfo

        public string TagDisplay { get { return string.Empty; } }

        public FlagStateType FlagState { get; set; }

        public FlagStateType RefreshState()
        {
            return FlagStateType.None;
        }

        #endregion IDisplayServiceInfo
    }
}
