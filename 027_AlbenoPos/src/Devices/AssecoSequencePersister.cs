/*
 * Stores the EFT sequence counter in Setup under "eft.sequence", widening it to int on save and
 * casting it back to ushort on load.
 */
using Albeno.HypercomAsseco;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    internal class AssecoSequencePersister : ISequencePersister
    {
        public ushort Load()
        {
            return (ushort)Setup.Get("eft.sequence", 0);
        }

        public void Save(ushort sequence)
        {
            Setup.Set("eft.sequence", (int)sequence);
        }
    }
}
