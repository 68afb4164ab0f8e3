namespace Albeno.Pos.Hosts
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    /// <summary>
    /// Holds the raw strings of one static table in the order they were added.
    /// </summary>
    class StaticItemTableHelper
    {
        private IList<string> buffer;

        internal StaticItemTableHelper()
        {
            this.buffer = new List<string>();
        }

        internal void AddValue(string input)
        {
            this.buffer.Add(input);
        }

        internal IList<string> Buffer
        {
            get
            {
                return this.buffer;
            }
        }
    }

    /// <summary>
    /// Each key may be read only in the mode registered in dataTypes; a key with no registration
    /// always throws.
    /// </summary>
    class StaticItemsStringBuilderCollection : Dictionary<StaticItemTable, StaticItemTableHelper>
    {
        private IDictionary<StaticItemTable, StaticItemTableType> dataTypes;

        public StaticItemsStringBuilderCollection()
        {
            this.InitializeDataTypes();
        }

        private void InitializeDataTypes()
        {
            this.dataTypes = new Dictionary<StaticItemTable, StaticItemTableType>();

            this.dataTypes.Add(StaticItemTable.SeniorCardToken, StaticItemTableType.StringConcat);
            this.dataTypes.Add(StaticItemTable.PrintAdditionalTextSuperCardSlip, StaticItemTableType.Table);
            this.dataTypes.Add(StaticItemTable.EnableCouponsOnPrompt, StaticItemTableType.Table);
            this.dataTypes.Add(StaticItemTable.PrintCustomFooterTextPosTransactionSlip, StaticItemTableType.Table);
        }

        
        /// <summary>
        /// Returns a copy, so changes to the result do not touch the stored buffer. A registered
        /// key with no entry gives an empty collection.
        /// </summary>
        public StringCollection GetStringBuilder(StaticItemTable staticItem)
        {
            this.ValidateDataType(staticItem, StaticItemTableType.Table);

            if (!this.ContainsKey(staticItem))
            {
                return new StringCollection();
            }

            StringCollection collection = new StringCollection();

            foreach (string item in this[staticItem].Buffer)
            {
                collection.Add(item);
            }

            return collection;
        }

        /// <summary>
        /// Joins the parts with no separator; a registered key with no entry gives an empty string.
        /// </summary>
        public string GetStringConcatenate(StaticItemTable staticItem)
        {
            this.ValidateDataType(staticItem, StaticItemTableType.StringConcat);

            if (!this.ContainsKey(staticItem))
            {
                return string.Empty;
            }

            string retVal = string.Empty;
            foreach (string item in this[staticItem].Buffer)
            {
                retVal += item;
            }

            return retVal;
        }

        /// <summary>
        /// Throws when the key is not registered or is registered for the other mode.
        /// </summary>
        public void ValidateDataType(StaticItemTable staticItem, StaticItemTableType dataType)
        {
            if (!this.dataTypes.ContainsKey(staticItem) || this.dataTypes[staticItem] != dataType)
            {
                throw new InvalidStaticItemDataType();
            }
        }

    }
}
