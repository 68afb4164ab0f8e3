/*
 * Public int persistence pair: Load returns a sequence and Save takes one.
 */
namespace Albeno.Pos.Devices
{
    public interface ISequencer {

        int Load();

        void Save(int sequence);
    }
}
