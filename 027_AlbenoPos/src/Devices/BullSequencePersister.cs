/*
 * Keeps a 16-bit sequence number in the Setup store under one key, and reads zero when nothing is
 * stored.
 */
using System;
using Albeno.IngenicoBull;

namespace Albeno.Pos.Devices
{
    internal class BullSequencePersister : ISequencePersister
    {
        public UInt16 Load()
        {
            return (UInt16)Setup.Get("eft.sequence", 0);
        }

        public void Save(UInt16 sequence)
        {
            Setup.Set("eft.sequence", (Int32)sequence);
        }
    }
}
