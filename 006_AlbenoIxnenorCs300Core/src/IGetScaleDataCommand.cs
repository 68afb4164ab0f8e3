/*
 * Declares a command that gets scale data and returns a Response.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface IGetScaleDataCommand
    {
        Response GetScaleData();
    }
}
