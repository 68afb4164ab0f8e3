/*
 * Combines the messages from the first three status bytes into one display message, or returns
 * null when none apply.
 */
using System;

namespace Albeno.Pos.Devices
{
    internal class PrinterErrorFlagFp600 : IPrinterErrorFlagCheck
    {
        public MessageReceivedDisplay MessageReceived(byte[] flags, MessageReceivedDisplayType infoType)
        {
            var result = string.Empty;
            var delimiter = ", ";
            // Error messages put each item on its own line; info messages keep all items on one
            // line, separated by commas.
            if (infoType == MessageReceivedDisplayType.Error)
                delimiter = Environment.NewLine;
            // flags must hold at least three bytes, since indexes 0 to 2 are read.
            IPrinterErrorFlag flag = new ErrorFlagZero(flags[0], delimiter);
            result += flag.ErrorMessage();
            flag = new ErrorFlagOne(flags[1], delimiter);
            result += flag.ErrorMessage();
            flag = new ErrorFlagTwo(flags[2], delimiter);
            result += flag.ErrorMessage();

            if (result.Length > 0)
            {
                if (infoType == MessageReceivedDisplayType.Info)
                {
                    var tempResult = result.TrimEnd(' ');
                    // Strips the trailing ", " left by the flag classes. Example: with only the
                    // lid bit set, the result is "PROVERITE: POKLOPAC PRINTERA OTVOREN!!!".
                    result = "PROVERITE: " + tempResult.TrimEnd(',') + "!!!";
                }
                else
                {
                    var tempResult = result.TrimEnd(' ');
                    result = "**** PROVERITE ****" + Environment.NewLine + Environment.NewLine + tempResult.TrimEnd(',') + "!!!";
                }
                return new MessageReceivedDisplay { DisplayType = infoType, Message = result };
            }
            // With no bits set the result is null, not an empty message.
            return null;
        }

        public bool DoNotify
        {
            get { return true; }
        }
    }
}
