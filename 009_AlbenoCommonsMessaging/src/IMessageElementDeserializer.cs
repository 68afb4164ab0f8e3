/*
 * Reads one element's value, either from an exactly sized slice or by scanning from an offset to a
 * delimiter and reporting where it was found.
 */
namespace Albeno.Commons.Messaging
{
    public interface IMessageElementDeserializer
    {
        object Deserialize(IMessageStructureElement element, byte[] bytes);

        object Deserialize(IMessageStructureElement element, byte[] bytes, int startPosition, byte[] delimiter, out int delimiterPosition);
    }
}
