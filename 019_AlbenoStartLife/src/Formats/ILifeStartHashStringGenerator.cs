/*
 * Internal contract that returns a signature hash as a string and takes no arguments.
 */
namespace Albeno.StartLife.Formats
{
    internal interface ILifeStartHashStringGenerator
    {
        string MakeSignatureHash();
    }
}
