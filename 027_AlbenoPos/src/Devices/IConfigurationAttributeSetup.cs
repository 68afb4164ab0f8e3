/*
 * Takes name-value attribute strings one call at a time and has a separate CloseSetup call.
 */
using System;

namespace Albeno.Pos.Devices
{
    internal interface IConfigurationAttributeSetup
    {
        void SetAttribute(String name, String value);
        void CloseSetup();
    }
}
