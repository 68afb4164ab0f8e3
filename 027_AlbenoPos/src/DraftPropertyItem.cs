/*
 * Holds one typed property value for a draft. Each typed constructor first runs the parameterless
 * one, which gives every value field a default. It then sets the one value it receives and records
 * in DataType which getter carries the meaningful value. The defaults are 0, 0m, an empty string,
 * false and 1 January 2000. The parameterless constructor on its own leaves DataType and ItemType
 * at their enum defaults.
 */
using System;

namespace Albeno.Pos
{
    /// <summary>
    /// Represents a Draft property item. It is used only on draft level.
    /// </summary>
    [Serializable]
    internal class DraftPropertyItem
    {
        /// <summary>
        /// Tells readers which Value property to use; the other value fields keep their defaults,
        /// so a string item still returns 0 from ValueLong.
        /// </summary>
        private readonly DraftDataPropertyType dataType;
        private readonly DraftPropertyType itemType;
        private readonly Int64 valueLong;        
        private readonly decimal valueDecimal;
        private readonly string valueString;
        private readonly bool valueBool;
        private readonly DateTime valueDateTime;

        public DraftPropertyItem()
        {
            valueLong = 0;
            valueDecimal = 0m;
            valueString = string.Empty;
            valueBool = false;
            // This is the same date DraftPropertyItemCollection.GetDateTime returns for a missing
            // property, so an absent value and an unset one read alike.
            valueDateTime = new DateTime(2000, 01, 01);
        }

        /// <summary>
        /// this() runs first, so the assignments here replace only the defaults for this value
        /// type.
        /// </summary>
        public DraftPropertyItem(DraftPropertyType itemType, Int64 valueLong) : this()
        {
            this.dataType = DraftDataPropertyType.Long;
            this.itemType = itemType;
            this.valueLong = valueLong;
        }

        public DraftPropertyItem(DraftPropertyType itemType, decimal valueDecimal) : this()
        {
            this.dataType = DraftDataPropertyType.Decimal;
            this.itemType = itemType;
            this.valueDecimal = valueDecimal;
        }

        public DraftPropertyItem(DraftPropertyType itemType, string valueString)
            : this()
        {
            this.dataType = DraftDataPropertyType.String;
            this.itemType = itemType;
            this.valueString = valueString;
        }

        public DraftPropertyItem(DraftPropertyType itemType, bool valueBool)
            : this()
        {
            this.dataType = DraftDataPropertyType.Bool;
            this.itemType = itemType;
            this.valueBool = valueBool;
        }

        public DraftPropertyItem(DraftPropertyType itemType, DateTime valueDateTime)
            : this()
        {
            this.dataType = DraftDataPropertyType.DateTime;
            this.itemType = itemType;
            this.valueDateTime = valueDateTime;
        }

        public DraftDataPropertyType DataType
        {
            get
            {
                return this.dataType;
            }
        }

        public DraftPropertyType ItemType      
        {
            get
            {
                return this.itemType;
            }
        }

        public bool ValueBool
        {
            get
            {
                return this.valueBool;
            }
        }

        public decimal ValueDecimal
        {
            get
            {
                return this.valueDecimal;
            }
        }

        public Int64 ValueLong
        {
            get
            {
                return this.valueLong;
            }
        }

        public string ValueString
        {
            get
            {
                return this.valueString;
            }
        }

        public DateTime ValueDateTime
        {
            get
            {
                return this.valueDateTime;
            }
        }

        /// <summary>
        /// Lists every field whatever the data type, and DraftPropertyItemCollection.AddItem writes
        /// this text to the info log.
        /// </summary>
        public override string ToString()
        {
            return string.Format("DraftPropertyItem [DraftDataPropertyType = {0}, DraftPropertyType = {1}, valueLong = {2}, valueDecimal = {3}, valueString = {4}, valueBool = {5}, valueDateTime = {6}]",
                DataType, ItemType, ValueLong, ValueDecimal, ValueString, ValueBool, ValueDateTime);
        }
    }
}
