/*
 * Keeps one serializer registry per name in a static table, returning the same shared instance for
 * the same name. Each new registry starts with a serializer for FixedStructureElement, and other
 * element types must be registered before messages containing them are written.
 */
namespace Albeno.Commons.Messaging
{
    using System;
    using System.Collections.Generic;

    public class MessageElementSerializerFactory : IMessageElementSerializerFactory
    {
        private IDictionary<Type, IMessageElementSerializer> serializers;

        private static readonly IDictionary<string, MessageElementSerializerFactory> instances;

        static MessageElementSerializerFactory()
        {
            instances = new Dictionary<string, MessageElementSerializerFactory>();
        }

        private MessageElementSerializerFactory()
        {
            InitializeSerializers();
        }

        /// <summary>
        /// Creates the factory the first time a name is requested and returns that same object
        /// afterwards.
        /// </summary>
        public static MessageElementSerializerFactory GetInstance(string name)
        {
            if (!instances.ContainsKey(name))
            {
                instances.Add(name, new MessageElementSerializerFactory());
            }

            return instances[name];
        }

        private void InitializeSerializers()
        {
            this.serializers = new Dictionary<Type, IMessageElementSerializer>();
            this.serializers.Add(typeof(FixedStructureElement), new FixedStructureElementSerializer());
        }

        /// <summary>
        /// Matches the exact Type key only, so derived element types need their own entry.
        /// </summary>
        public IMessageElementSerializer GetSerializer(Type elementType)
        {
            if (!this.serializers.ContainsKey(elementType))
            {
                throw new SerializationException("Corresponding serializer has not been found. It should be registered previously in order to get it.");
            }

            return this.serializers[elementType];
        }

        /// <summary>
        /// Uses Dictionary.Add, so registering a type twice, including FixedStructureElement,
        /// throws ArgumentException.
        /// </summary>
        public void Register(Type elementType, IMessageElementSerializer serializer)
        {
            this.serializers.Add(elementType, serializer);
        }
    }
}
