using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// Sets up custom prompts for the host.
    /// </summary>
    internal interface IPromptSpanInitialize
    {
        /// <summary>
        /// Initialize custom prompts
        /// </summary>
        void Initialize(Host host);
    }
}
