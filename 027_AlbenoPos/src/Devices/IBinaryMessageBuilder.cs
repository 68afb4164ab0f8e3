using System;

using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Card terminal protocol; None is the default value (zero).
    /// </summary>
    public enum ECRProtocolType
    {
        None,
        Bull,
        Asseco,
        BankSoft,
        Dratetia
    }

    /// <summary>
    /// Builds messages from appended bytes split at the delimiter and raises MessageReceived for
    /// each.
    /// </summary>
    internal interface IBinaryMessageBuilder
    {
        void Append(Byte[] bytes);
        void AddDelimiter(Byte[] bytes);
        event MessageReceivedEventHandler MessageReceived;
    }
}
