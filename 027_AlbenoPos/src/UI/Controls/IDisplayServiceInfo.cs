using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// A display tag string, a settable flag state, and a RefreshState call that returns a flag
    /// state.
    /// </summary>
    internal interface IDisplayServiceInfo
    {
        string TagDisplay { get; }
        FlagStateType FlagState { get; set; }
        FlagStateType RefreshState();
    }
}
