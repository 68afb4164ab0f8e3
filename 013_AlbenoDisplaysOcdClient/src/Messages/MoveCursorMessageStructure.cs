/*
 * Cursor request layout: two fixed bytes, 31 and 36, then one byte each for X and Y, so X=1, Y=2
 * serializes to 31, 36, 1, 2.
 */
using Albeno.Commons.Messaging;

namespace Albeno.Displays.Ocd.Client.Messages
{
	internal class MoveCursorMessageStructure : MessageStructure
	{
		public MoveCursorMessageStructure() : base(null)
		{
			Elements.Add(new FixedStructureElement(new byte[] {31, 36}));
			Elements.Add(new PositionMessageElement("PositionX"));
			Elements.Add(new PositionMessageElement("PositionY"));
		}
	}
}
