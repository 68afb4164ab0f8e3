/*
 * Next yields an int with no input.
 */
namespace Albeno.Pos.Devices
{
    internal interface ISequencerGenerate {

        int Next();
    }
}
