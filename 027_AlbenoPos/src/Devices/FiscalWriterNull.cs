/*
 * Writer that prints nothing and returns null instead of an Errors result.
 */
namespace Albeno.Pos.Devices
{
    internal class FiscalWriterNull : IFiscalWriter
    {
        public Errors ExecuteCommand(IFiscal fiscal)
        {
            return null;
        }
    }
}
