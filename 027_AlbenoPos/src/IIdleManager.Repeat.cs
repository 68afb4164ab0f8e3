/*
 * Contract for an idle watcher: Start and Stop it, subscribe to IdleTimeout, and read the
 * configured CountDown value.
 */
using System;

namespace Albeno.Pos
{
    public interface IIdleManager
    {
        event EventHandler IdleTimeout;
        void Start();
        void Stop();
        int CountDown { get; }
    }
}
