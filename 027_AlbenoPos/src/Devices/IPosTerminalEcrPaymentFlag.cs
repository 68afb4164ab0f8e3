/*
 * Derives a mode string from an AuthorizationReponse.
 */
namespace Albeno.Pos.Devices {
    internal interface IPosTerminalEcrPaymentFlag {
        string EcrMode(AuthorizationReponse response);
    }
}
