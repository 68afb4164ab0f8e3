/*
 * Decides whether only one terminal slip copy is printed. The point's static setting is read once
 * as text, parsed as an ECRProtocolType on each call, and matched against the given protocol when
 * no signature is involved.
 */
using System;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Devices
{
    class PrintSingleSlipPosTerminal
    {
        private readonly string buffer;

        internal PrintSingleSlipPosTerminal(Host host)
        {
            this.buffer = host.User.Point.StaticItems.GetString(StaticItemType.PrintSingleSlipViaPrinterPosTerminal);
        }

        internal bool OnlyOneCopy(ECRProtocolType type, bool signature)
        {
            ECRProtocolType value;
            try
            {
                // The boolean result of TryParse is not used. When parsing fails, value holds the
                // enum's default and is compared like any parsed value.
                Enum.TryParse(this.buffer, out value);
            }
            catch (Exception ex)
            {
                value = ECRProtocolType.None;
                OnLogger.OnDebugLog("PrintSingleSlipPosTerminal, TryParse exception has been thrown", ex);
            }

            OnLogger.OnDebugLog(string.Format("PrintSingleSlipPosTerminal, TryParse result: {0}, buffer: {1}", value, this.buffer));

            // True only when signature is false and type equals the parsed setting.
            if (signature == false && type == value)
                return true;
            return false;
        }
    }
}
