/*
 * Idle watcher contract with an IdleTimeout event, Start and Stop control, and a read-only
 * CountDown.
 */
using System;
using System.Windows.Forms;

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
