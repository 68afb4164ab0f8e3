/*
 * Named message whose field values are read and written by member name.
 */
namespace Albeno.Commons.Messaging
{
    public interface IMessage
    {
        object this[string name] { get; set; }

        string Name { get; }
    }
}
