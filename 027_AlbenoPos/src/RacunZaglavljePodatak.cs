using System;
using Albeno.Pos.Devices;
using Albeno.Fiscal.Common;
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    /// <summary>
    /// Read-only holder of one receipt header entry: a pointer value, the kind of entry, and its
    /// text, all fixed at construction.
    /// </summary>
    class RacunZaglavljePodatak : IRacunZaglavljePodatak
	{
		private long ptr;
		private InsertRacunZaglavljePodatakType flagType;
		private string buffer;
        internal RacunZaglavljePodatak(long ptr, InsertRacunZaglavljePodatakType flagType, string buffer)
		{
			this.ptr = ptr;
			this.flagType = flagType;
			this.buffer = buffer;
        }
        public long Ptr 
		{
			get { return ptr; }
		}
		public InsertRacunZaglavljePodatakType FlagType 
		{
			get { return flagType; }
		}
		public string Buffer 
		{
			get { return buffer; }
		}
    }
}
