/*
 * Keeps the terminal sequence number in setup under the "eft.sequence" key, passing 0 as the Get
 * default and casting between int and ushort.
 */
using Albeno.HypercomAsseco;

namespace Albeno.Pos.Devices
{
	internal class AssecoSequencePersister : ISequencePersister
	{
		#region ISequencePersister interface implementation


		public ushort Load()
		{
			return (ushort)Setup.Get("eft.sequence", 0);
		}


		public void Save(ushort sequence)
		{
			Setup.Set("eft.sequence", (int)sequence);
		}


		#endregion
	}
}
