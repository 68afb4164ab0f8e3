/*
 * Keeps one deserializer registry per name in a static table, so every caller asking for the same
 * name gets the same shared instance and sees the others' registrations. Each new registry starts
 * with a deserializer for FixedStructureElement, and further element types are added through
 * Register before messages using them are read.
 */
namespace Albeno.Commons.Messaging
{
    using System;
    using System.Collections.Generic;

    public class MessageElementDeserializerFactory : IMessageElementDeserializerFactory
    {
        private IDictionary<Type, IMessageElementDeserializer> deserializers;

        /// <summary>
        /// Created once by the static constructor; nothing here removes entries, so instances last
        /// for the whole process.
        /// </summary>
        private static readonly IDictionary<string, MessageElementDeserializerFactory> instances;

        static MessageElementDeserializerFactory()
        {
            instances = new Dictionary<string, MessageElementDeserializerFactory>();
        }

        private MessageElementDeserializerFactory()
        {
            this.InitializeDeserializers();
        }

        private void InitializeDeserializers()
        {
            this.deserializers = new Dictionary<Type, IMessageElementDeserializer>();
            this.deserializers.Add(typeof(FixedStructureElement), new FixedStructureElementDeserializer());
        }

        public static MessageElementDeserializerFactory GetInstance(string name)
        {
            if (!instances.ContainsKey(name))
            {
                instances.Add(name, new MessageElementDeserializerFactory());
            }

            return instances[name];
        }

        /// <summary>
        /// Uses Dictionary.Add, so registering a type already present, including the built-in
        /// FixedStructureElement, throws ArgumentException.
        /// </summary>
        public void Register(Type elementType, IMessageElementDeserializer deserializer)
        {
            this.deserializers.Add(elementType, deserializer);
        }

        /// <summary>
        /// Matches the exact Type key only; a derived element type is not served by its base type's
        /// deserializer.
        /// </summary>
        public IMessageElementDeserializer GetDeserializer(Type elementType)
        {
            if (!this.deserializers.ContainsKey(elementType))
            {
                throw new SerializationException("Corresponding deserializer has not been found. It should be registered previously in order to get it.");
            }

            return this.deserializers[elementType];
        }
    }
}
