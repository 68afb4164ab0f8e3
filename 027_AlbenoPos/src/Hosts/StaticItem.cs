namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// Holds a value with its item and data types, fixed after construction.
    /// </summary>
    class StaticItem
    {
        private readonly StaticItemDataType dataType;
        private readonly StaticItemType itemType;
        private readonly string value;

        public StaticItem(StaticItemType itemType, StaticItemDataType dataType, string value)
        {
            this.dataType = dataType;
            this.itemType = itemType;
            this.value = value;
        }
        
        public StaticItemDataType DataType
        {
            get
            {
                return dataType;
            }
        }

        public StaticItemType ItemType
        {
            get
            {
                return itemType;
            }
        }

        public string Value
        {
            get
            {
                return value;
            }
        }
    }
}
