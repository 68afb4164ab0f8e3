/*
 * Ordered element layout of a message plus the optional designator that identifies it.
 */
namespace Albeno.Commons.Messaging
{
    using System.Collections.Generic;

    public interface IMessageStructure
    {
        IList<IMessageStructureElement> Elements { get; }

        IMessageDesignator Designator { get; }
    }
}
