/*
 * Holds owner, serial and version strings as plain settable properties.
 */
using System;

namespace Albeno.Pos.Devices
{
	class Detects
	{
		string owner,serial,version;
		public string Owner {get{return owner;} set{owner = value;}}
		public string Serial {get{return serial;} set{serial = value;}}
		public string Version {get{return version;} set{version = value;}}
	}
}
