/*
 * A command object that acts on the IFiscal it is given and returns an Errors result.
 */
namespace Albeno.Pos.Devices
{
    internal interface IFiscalWriter {

        Errors ExecuteCommand(IFiscal fiscal);

    }
}
