/*
 * Implements IPromptSpan with empty methods, so every timing call does nothing.
 */
namespace Albeno.Pos.UI.Controls
{
    class PromptSpanNone : IPromptSpan
    {
        public void OnStart()
        {
        }

        public void OnStop(string buffer)
        {
        }

        public void OnReset()
        {
        }
    }
}
