/*
 * Contract for a cross-thread signal: waiting, releasing, timeout resets and passing exceptions to
 * waiters.
 */
using System;

namespace Albeno.Commons.Threading
{
    public interface ISynchronizationManager
    {
        void Wait();
        void Wait(int timeout);
        void Set();
        void Reset();
        void ResetTimeout();
        void Throw(Exception exception);
    }
}
