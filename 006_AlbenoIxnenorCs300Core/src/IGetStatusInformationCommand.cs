/*
 * Declares a command that gets status information and returns a Response.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface IGetStatusInformationCommand
    {
        Response GetStatusInformation();
    }
}
