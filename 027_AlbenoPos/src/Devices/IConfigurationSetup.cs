/*
 * Runs a setup step and returns its Boolean result.
 */
using System;

namespace Albeno.Pos.Devices
{
    interface IConfigurationSetup
    {
        Boolean Setup();
    }
}
