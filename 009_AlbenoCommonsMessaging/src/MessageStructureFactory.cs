/*
 * Holds named request and response structures, with one factory per name kept in a static table
 * and returned by GetInstance. Registration enforces two rules per registry: either every
 * structure has a designator or none does, and no two designators share both position and byte
 * sequence. Lookup works by name, or by scanning the registry for a structure whose designator
 * matches the message bytes; the scan is only allowed when designators are in use. The request and
 * response registries are independent.
 */
namespace Albeno.Commons.Messaging
{
    using System.Collections.Generic;

    using Albeno.Commons.Binary;

    public class MessageStructureFactory : IMessageStructureFactory
    {
        private readonly IDictionary<string, IMessageStructure> requestStructures;

        private readonly IDictionary<string, IMessageStructure> responseStructures;

        /// <summary>
        /// Set by the first request registration and then fixed; true means request structures have
        /// no designators, so detection from bytes is unavailable.
        /// </summary>
        private bool requestNullDesignators;

        private bool responseNullDesignators;

        private readonly IByteArrayFinder byteArrayFinder;

        private static readonly IDictionary<string, MessageStructureFactory> instances;

        static MessageStructureFactory()
        {
            instances = new Dictionary<string, MessageStructureFactory>();
        }

        private MessageStructureFactory()
        {
            this.requestStructures = new Dictionary<string, IMessageStructure>();
            this.responseStructures = new Dictionary<string, IMessageStructure>();
            this.byteArrayFinder = new ByteArrayFinder();
        }

        /// <summary>
        /// Creates the factory on first request for a name and returns that same object afterwards,
        /// so structures registered by one caller are visible to every caller using that name.
        /// </summary>
        public static MessageStructureFactory GetInstance(string name)
        {
            if (!instances.ContainsKey(name))
            {
                instances.Add(name, new MessageStructureFactory());
            }

            return instances[name];
        }

        public IMessageStructure GetRequestStructure(string name)
        {
            if (!this.requestStructures.ContainsKey(name))
            {
                throw new SerializationException("Corresponding request structure has not been found. It should be registered previously in order to get it.");
            }

            return this.requestStructures[name];
        }

        /// <summary>
        /// Returns the first registered structure whose designator ContainsAt reports in the
        /// message; with no structures registered, the loop is skipped and SerializationException
        /// is thrown. Registration rejects only identical designators, so two can still both match
        /// one message, e.g. one sequence at offset 0 and another at offset 4. The structure
        /// returned then depends on dictionary enumeration order, which is not specified.
        /// </summary>
        public IMessageStructure GetRequestStructure(byte[] message)
        {
            // Runs first, so a registry without designators fails with
            // InvalidInitializationException instead of dereferencing a null designator inside the
            // loop.
            CheckRequestStructuresNullDesignator();

            foreach (var structure in this.requestStructures)
            {
                IMessageStructure messageStructure = structure.Value;

                if (this.byteArrayFinder.ContainsAt(message, messageStructure.Designator.Sequence, messageStructure.Designator.Position))
                {
                    return messageStructure;
                }
            }

            throw new SerializationException("Corresponding request structure has not been found. It should be registered previously in order to get it.");
        }

        private void CheckRequestStructuresNullDesignator()
        {
            this.CheckStructuresNullDesignator(this.requestStructures);
        }

        public void RegisterRequestStructure(string name, IMessageStructure structure)
        {
            // The first structure decides the null-designator mode, and later ones must agree with
            // it, so a mix of structures with and without designators is refused.
            if (this.requestStructures.Count == 0)
            {
                this.requestNullDesignators = structure.Designator == null;
            }
            else if ((this.requestNullDesignators && structure.Designator != null) || (!this.requestNullDesignators && structure.Designator == null))
            {
                throw new InitializationException("All structures are required to have null designator or none of them can.");
            }

            // A designator counts as a duplicate when it has the same position, the same sequence
            // length, and is found at index 0 of the other sequence; together these mean identical
            // bytes, e.g. {0x01,0x02} at position 0 twice. Sequences that only share a prefix or
            // sit at different positions are accepted.
            if (!this.requestNullDesignators)
            {
                foreach (var s in this.requestStructures)
                {
                    IMessageDesignator designator = s.Value.Designator;

                    if (designator.Position == structure.Designator.Position && designator.Sequence.Length == structure.Designator.Sequence.Length &&
                        this.byteArrayFinder.IndexOf(designator.Sequence, structure.Designator.Sequence) == 0)
                    {
                        throw new InitializationException("The same designator already exsists.");
                    }
                }
            }

            // Dictionary.Add throws ArgumentException for a name already present, and it is
            // rethrown here as InitializationException with the original as inner exception. The
            // checks above run first, so a refused structure never reaches the dictionary.
            try
            {
                this.requestStructures.Add(name, structure);
            }
            catch (System.ArgumentException e)
            {
                throw new InitializationException("Name already exsists.", e);
            }
        }

        public IMessageStructure GetResponseStructure(string name)
        {
            if (!this.responseStructures.ContainsKey(name))
            {
                throw new SerializationException("Corresponding response structure has not been found. It should be registered previously in order to get it.");
            }

            return this.responseStructures[name];
        }

        /// <summary>
        /// Mirror of the request lookup over response structures; Deserializer.Deserialize(byte[])
        /// depends on it.
        /// </summary>
        public IMessageStructure GetResponseStructure(byte[] message)
        {
            CheckResponseStructuresNullDesignator();

            foreach (var structure in this.responseStructures)
            {
                IMessageStructure messageStructure = structure.Value;

                if (this.byteArrayFinder.ContainsAt(message, messageStructure.Designator.Sequence, messageStructure.Designator.Position))
                {
                    return messageStructure;
                }
            }

            throw new SerializationException("Corresponding response structure has not been found. It should be registered previously in order to get it.");
        }

        private void CheckResponseStructuresNullDesignator()
        {
            CheckStructuresNullDesignator(this.responseStructures);
        }

        /// <summary>
        /// Throws if any structure lacks a designator; under the all-or-none rule, either every
        /// non-empty registry fails here or none of it does.
        /// </summary>
        private void CheckStructuresNullDesignator(IDictionary<string, IMessageStructure> structures)
        {
            foreach (var structure in structures)
            {
                if (structure.Value.Designator == null)
                {
                    throw new InvalidInitializationException("Cannot find response structure by message content if message designators have not been set.");
                }
            }
        }

        /// <summary>
        /// Same rules as RegisterRequestStructure, using a separate mode flag and dictionary, so
        /// request settings never affect responses.
        /// </summary>
        public void RegisterResponseStructure(string name, IMessageStructure structure)
        {
            if (this.responseStructures.Count == 0)
            {
                this.responseNullDesignators = structure.Designator == null;
            }
            else if ((this.responseNullDesignators && structure.Designator != null) || (!this.responseNullDesignators && structure.Designator == null))
            {
                throw new InitializationException("All structures are required to have null designator or none of them can.");
            }

            if (!this.responseNullDesignators)
            {
                foreach (var s in this.responseStructures)
                {
                    IMessageDesignator designator = s.Value.Designator;

                    if (designator.Position == structure.Designator.Position && designator.Sequence.Length == structure.Designator.Sequence.Length && this.byteArrayFinder.IndexOf(designator.Sequence, structure.Designator.Sequence) == 0)
                    {
                        throw new InitializationException("The same designator already exsists.");
                    }
                }
            }

            try
            {
                this.responseStructures.Add(name, structure);
            }
            catch (System.ArgumentException e)
            {
                throw new InitializationException("Name already exsists.", e);
            }
        }
    }
}
