/*
 * Validates a setup buffer string and returns a string result.
 */
using System;

using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    internal interface ISetupConfigurationParser
    {
        String ValidateBuffer(String ptr);
    }
}
