/*
 * Keeps request and response structures in separate registries. Each registry is searched either
 * by name or by matching a message's bytes against registered designators.
 */
namespace Albeno.Commons.Messaging
{
    public interface IMessageStructureFactory
    {
        IMessageStructure GetRequestStructure(string name);

        IMessageStructure GetRequestStructure(byte[] message);

        void RegisterRequestStructure(string name, IMessageStructure structure);

        IMessageStructure GetResponseStructure(string name);

        IMessageStructure GetResponseStructure(byte[] message);

        void RegisterResponseStructure(string name, IMessageStructure structure);
    }
}
