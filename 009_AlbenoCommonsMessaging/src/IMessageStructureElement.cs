/*
 * One position in a message layout: its sizing kind, fixed length, and the member name its value
 * maps to.
 */
namespace Albeno.Commons.Messaging
{
    public interface IMessageStructureElement
    {
        MessageElementType Type { get; }

        int FixedLength { get; }

        bool HasData { get; }

        string DataMemberName { get; }
    }
}
