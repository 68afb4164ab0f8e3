using System;
using System.Windows.Forms;
using Albeno.Pos.UI.Controls;
using Albeno.Commons;

namespace Albeno.Pos.UI
{
    /// <summary>
    /// Scans input at a special prompt and runs a loyalty registration prompt. It exposes the main
    /// and alternate buffers, QR data, a cards server result, errors, and a prompt master reset
    /// flag.
    /// </summary>
    internal interface IScanInputOnPromptSpecial
    {
        PromptSpecialRegistration DoPromptLoyaltyRegister();
        string Buffer { get; }
        string BufferAlter { get; }
        IxdaTia.TelmeTec.QRData QR_DATA { get; }
        Albeno.Pos.ICardsServerResult CardsServerResult { get; }
        Errors Error { get; }
        bool OnPromptMasterReset { get; }
    }
}
