/*
 * Clear request structure made of one fixed byte, 12, with no data members.
 */
using Albeno.Commons.Messaging;

namespace Albeno.Displays.Ocd.Client.Messages
{
	internal class ClearDisplayRequestMessageStructure : MessageStructure
	{
		public ClearDisplayRequestMessageStructure() : base(null)
		{
			Elements.Add(new FixedStructureElement(new byte[] {12}));
		}
	}
}
