/*
 * Maps element runtime types to the serializers that write them, registered ahead of lookup.
 */
namespace Albeno.Commons.Messaging
{
    using System;

    public interface IMessageElementSerializerFactory
    {
        IMessageElementSerializer GetSerializer(Type elementType);

        void Register(Type elementType, IMessageElementSerializer serializer);
    }
}
