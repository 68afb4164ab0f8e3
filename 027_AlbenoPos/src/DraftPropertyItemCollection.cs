using System;
using System.Collections.Generic;

namespace Albeno.Pos
{
    /// <summary>
    /// Represents a draft property item collection.<para />
    /// Draft property item collection can be attached to a Draft object and it's level is only over Draft.<para />
    /// </summary>
    internal class DraftPropertyItemCollection : Dictionary<DraftPropertyType, DraftPropertyItem>
    {
        /// <summary>
        /// Returns bool value if property exsist, otherwise false.
        /// </summary>
        /// <param name="propertyType">DraftPropertyType item type.</param>
        /// <returns>Returns a bool value.</returns>
        internal bool GetBoolean(DraftPropertyType propertyType)
        {
            // Each getter returns a fixed default for a missing key: false, empty string, 0m, 0L,
            // or 1 January 2000. A caller cannot tell a missing property from one stored with that
            // value.
            if (!this.ContainsKey(propertyType))
            {
                return false;
            }
            // If the key exists but the item was built with another data type, this returns that
            // item's default value, not a converted value.
            return this[propertyType].ValueBool;
        }

        /// <summary>
        /// Returns string value if property exsist, otherwise empty string.
        /// </summary>
        /// <param name="propertyType">DraftPropertyType item type.</param>
        /// <returns>Returns a string value.</returns>
        internal string GetString(DraftPropertyType propertyType)
        {
            if (!this.ContainsKey(propertyType))
            {
                return string.Empty;
            }
            return this[propertyType].ValueString;
        }

        /// <summary>
        /// Returns decimal value if property exsist, otherwise 0m.
        /// </summary>
        /// <param name="propertyType">DraftPropertyType item type.</param>
        /// <returns>Returns a decimal value.</returns>
        internal decimal GetDecimal(DraftPropertyType propertyType)
        {
            if (!this.ContainsKey(propertyType))
            {
                return 0m;
            }
            return this[propertyType].ValueDecimal;
        }

        /// <summary>
        /// Returns Int64 value if property exsist, otherwise 0L.
        /// </summary>
        /// <param name="propertyType">DraftPropertyType item type.</param>
        /// <returns>Returns a Int64 value.</returns>
        internal Int64 GetLong(DraftPropertyType propertyType)
        {
            if (!this.ContainsKey(propertyType))
            {
                return 0L;
            }
            return this[propertyType].ValueLong;
        }

        /// <summary>
        /// Returns DateTime value if property exsist, otherwise from the date 1.1.2000.
        /// </summary>
        /// <param name="propertyType">DraftPropertyType item type.</param>
        /// <returns>Returns a DateTime value.</returns>
        internal DateTime GetDateTime(DraftPropertyType propertyType)
        {
            if (!this.ContainsKey(propertyType))
            {
                return new DateTime(2000, 01, 01);
            }
            return this[propertyType].ValueDateTime;
        }

        /// <summary>
        /// Add a new DraftPropertyItem to this.<para />
        /// DO NOT USE THIS METHOD OUTSIDE POS APPLICATION. DRAFT PROPERTY ITEM COLLECTION IS USED ONLY ON DRAFT LEVEL.
        /// </summary>
        internal void AddItem(DraftPropertyType propertyType, DraftPropertyItem propertyItem)
        {
            // A null item is only logged and skipped, so the collection never holds a null value
            // through this method.
            if (propertyItem == null)
            {
                if (Logger.Log.IsInfoEnabled)
                    Logger.Log.InfoFormat("DraftPropertyItemCollection Add method executed. propertyItem parameter is null. DraftPropertyType is {0}", 
                        propertyType);
                return;
            }           

            // Duplicates are rejected, not overwritten, matching the first-write-wins rule in
            // DraftPropertyItems.ItemSet.
            if (this.ContainsKey(propertyType))
            {
                if (Logger.Log.IsInfoEnabled)
                    Logger.Log.InfoFormat("DraftPropertyItemCollection Add method executed. Collection already contains DraftPropertyType: {0}", propertyType);
                return;
            }

            this.Add(propertyType, propertyItem);

            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("DraftPropertyItemCollection Add method executed. Added item: {0}", propertyItem);
        }

        /// <summary>
        /// Gets and sets Errors value held by Draft.
        /// </summary>
        internal Errors Error { get; set; }
    }
}
