/*
 * Holds the message templates used by AdvanceVsDocumentMessages. The fields are static and not
 * readonly, so any assignment changes them for every later message.
 */
namespace Albeno.Pos.UI.Forms
{
    internal class AdvanceVsDocumentParameters
    {
        internal static string MsgErrorTotal = "Total avansa premašuje total računa za iznos:{1}[{0}]{1}";
        internal static string MsgLogTotal = "Total avansa premašuje total računa za iznos: {0}, avans: {1}";
        internal static string MsgErrorTotalPdv = "Total PDV avansa premašuje PDV računa za iznos:{1}[{0}]{1}";
        internal static string MsgLogTotalPdv = "Total PDV avansa premašuje PDV računa za iznos: {0}, avans: {1}";

    }
}
