/*
 * Holds a message layout as a mutable list of elements and the designator fixed at construction.
 */
namespace Albeno.Commons.Messaging
{
    using System.Collections.Generic;

    public class MessageStructure : IMessageStructure
    {
        private readonly IList<IMessageStructureElement> elements;

        private readonly IMessageDesignator designator;

        public MessageStructure(IMessageDesignator designator)
        {
            // The list starts empty and is exposed directly, so callers build the layout by adding
            // elements to Elements in wire order.
            this.elements = new List<IMessageStructureElement>();
            this.designator = designator;
        }

        public IList<IMessageStructureElement> Elements
        {
            get { return this.elements; }
        }

        public IMessageDesignator Designator
        {
            get { return this.designator; }
        }
    }
}
