/*
 * Builds a terminal object from fixed settings rather than stored ones, so a logged close-day
 * record can be printed for its protocol. Only Name varies, taken from TerminalConfigurationName,
 * and the finished configuration goes to DefaultPosTerminalFactory together with the host.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    class PosTerminalConfigurationDummy
    {
        internal static IPosTerminal CreateConfiguration(ECRProtocolType protocolType, Host host)
        {
            IPosTerminalConfiguration posTerminalConfiguration = new PosTerminalConfiguration();
            posTerminalConfiguration.Port = 20;
            posTerminalConfiguration.LoginRepeat = 0;
            posTerminalConfiguration.TransactionTimeout = 120;
            posTerminalConfiguration.PrintToPrinter = "0";
            posTerminalConfiguration.LanCommunication = false;
            posTerminalConfiguration.Name = TerminalConfigurationName(protocolType);

            return new DefaultPosTerminalFactory().Create(posTerminalConfiguration, host);
        }

        internal static string TerminalConfigurationName(ECRProtocolType protocolType)
        {
            switch (protocolType)
            {
                case ECRProtocolType.Bull:
                    return "bull";
                case ECRProtocolType.Asseco:
                    return "asseco";
                case ECRProtocolType.BankSoft:
                    return "banksoft";
                case ECRProtocolType.Dratetia:
                    return "dratetia";
                // Protocols without their own case fall back to the same name as Bull.
                default:
                    return "bull";
            }            
        }
    }
}
