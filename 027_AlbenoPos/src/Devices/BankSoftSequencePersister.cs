/*
 * Keeps the terminal sequence number in Setup under the key eft.sequence. It is widened to int on
 * save and cast back to ushort on load.
 */
namespace Albeno.Pos.Devices
{
    using PriteRio;

    internal class BankSoftSequencePersister : ISequencePersister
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
