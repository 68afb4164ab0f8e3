namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// The lifecycle of a prompt span: OnStart, then OnStop with a buffer, and OnReset.
    /// </summary>
    internal interface IPromptSpan
    {
        void OnStart();
        void OnStop(string buffer);
        void OnReset();
    }
}
