/*
 * Runs its work with no arguments and reports the outcome as an Errors value.
 */
namespace Albeno.Pos.Devices
{
    internal interface IFiscalWriterManager {

        Errors Execute();
    }
}
