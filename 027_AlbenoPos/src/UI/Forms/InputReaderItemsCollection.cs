/*
 * Stores reader items keyed by reader type and reads them back through typed getters. Each getter
 * first checks the requested type against a registry filled in the constructor, then returns the
 * stored value, or null or 0 when the key is absent.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.UI.Forms
{
    internal class InputReaderItemsCollection : Dictionary<InputReaderType, InputReaderItem>
    {
        private IDictionary<InputReaderType, InputReaderDataType> dataTypes;

        public InputReaderItemsCollection()
        {
            this.InitializeDataTypes();
        }

        private void InitializeDataTypes()
        {
            this.dataTypes = new Dictionary<InputReaderType, InputReaderDataType>();

            // Only these two keys are registered; any other key throws in every getter.
            dataTypes.Add(InputReaderType.BasketID, InputReaderDataType.Long);
            dataTypes.Add(InputReaderType.CardNumber, InputReaderDataType.String);
        }

        public string GetString(InputReaderType item)
        {
            this.ValidateDataType(item, InputReaderDataType.String);

            if (!this.ContainsKey(item))
            {
                return null;
            }
            return this[item].Value;
        }

        public int GetInteger(InputReaderType item)
        {
            this.ValidateDataType(item, InputReaderDataType.Integer);

            if (!this.ContainsKey(item))
            {
                return 0;
            }
            return Convert.ToInt32(this[item].Value);
        }

        public long GetLong(InputReaderType item)
        {
            this.ValidateDataType(item, InputReaderDataType.Long);

            if (!this.ContainsKey(item))
            {
                return 0;
            }
            // Null text gives 0; non-numeric text throws FormatException.
            return Convert.ToInt64(this[item].Value);
        }

        public void ValidateDataType(InputReaderType item, InputReaderDataType dataType) 
        {
            // Runs before the key lookup, so a wrong type throws even for a missing item.
            if (!this.dataTypes.ContainsKey(item) || dataTypes[item] != dataType)
        	{
                throw new InvalidStaticItemDataType();
            }
        }
    }
}
