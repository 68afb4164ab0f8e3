/*
 * Maps element runtime types to the deserializers that read them; registration must come before
 * lookup.
 */
namespace Albeno.Commons.Messaging
{
    using System;

    public interface IMessageElementDeserializerFactory
    {
        IMessageElementDeserializer GetDeserializer(Type elementType);

        void Register(Type elementType, IMessageElementDeserializer deserializer);
    }
}
