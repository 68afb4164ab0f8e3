/*
 * Read-only settings the caller supplies: user name, password, chain number, primary address and a
 * timeout in milliseconds.
 */
using System;
using Albeno.StartLife;

namespace Albeno.StartLife.Configurations
{
    public interface ILifeStartConfiguration
    {
        string UserName { get; }

        string Password { get; }

        Int16 ChainId { get; }

        string PrimaryURL { get; }

        int TimeOutMillisec { get; }
    }

}
