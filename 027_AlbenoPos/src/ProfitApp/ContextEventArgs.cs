/*
 * Carries a ClickContext to event handlers; only the constructor sets it.
 */
using System;

namespace Albeno.Pos.ProfitApp
{
    public class ContextEventArgs : EventArgs
    {
        public ClickContext Context { get; private set; }

        public ContextEventArgs(ClickContext context)
        {
            Context = context;
        }
    }
}
