/*
 * Produces an error message string with no inputs.
 */
namespace Albeno.Pos.Devices {
    internal interface IPrinterErrorFlag{

        string ErrorMessage();
    }
}
