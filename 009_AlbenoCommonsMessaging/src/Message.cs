/*
 * Holds a name fixed at construction plus a string-keyed bag of values; reads go through
 * TryGetValue, so a missing key returns the out parameter's default rather than throwing.
 */
namespace Albeno.Commons.Messaging
{
    using System.Collections.Generic;

    /// <summary>
    /// A named set of values; a value never set reads as null.
    /// </summary>
    public class Message : IMessage
    {
        private readonly IDictionary<string, object> values;

        private readonly string name;

        public Message(string name)
        {
            this.values = new Dictionary<string, object>();
            this.name = name;
        }

        public object this[string name]
        {
            get
            {
                object value;
                this.values.TryGetValue(name, out value);
                return value;
            }

            // Indexer assignment adds a new key or replaces an existing value, so setting the same
            // name twice keeps only the last value.
            set { this.values[name] = value; }
        }

        public string Name
        {
            get { return this.name; }
        }
    }
}
