/*
 * Reports protocol type and feature switches, lists button choices keyed by
 * PosTerminalButtonChoiceType, and builds an IPosTerminalManager from an IFiscal and a Host.
 */
namespace Albeno.Pos.Devices {
    using System.Collections.Generic;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI.Forms;

    internal interface IPosTerminalValidator {
        bool UseCheckState();

        ECRProtocolType ProtocolType { get; }

        bool PosTerminalManagerAllow();

        Dictionary<PosTerminalButtonChoiceType, string> PosTransactionChoiseList();

        IPosTerminalManager CreatePosTerminalManager(IFiscal fiscal, Host host);
    }
}
