/*
 * Dictionary keyed by BacksOnInsertApiType whose typed getters fall back on an absent key instead
 * of throwing. The fallbacks are false, an empty string, a fresh empty StringCollection or a new
 * no-op action.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Albeno.Pos.ApiComponent
{
    internal class BacksOnInsertApiItemCollection : Dictionary<BacksOnInsertApiType, BacksOnInsertApiItem>
    {
        public bool GetBoolean(BacksOnInsertApiType propertyItem)
        {
            if (!ContainsKey(propertyItem))
            {
                return false;
            }

            return this[propertyItem].ValueBool;
        }

        public string GetString(BacksOnInsertApiType propertyItem)
        {
            if (!ContainsKey(propertyItem))
            {
                return string.Empty;
            }

            return this[propertyItem].ValueString;
        }

        /// <summary>
        /// A new list is made on each miss, so adding to the returned list never stores anything in
        /// the dictionary.
        /// </summary>
        public StringCollection GetStringCollection(BacksOnInsertApiType propertyItem)
        {
            if (!ContainsKey(propertyItem))
            {
                return new StringCollection();
            }

            return this[propertyItem].ValueStringCollection;
        }

        /// <summary>
        /// Callers can call Execute on the result without checking for the key first, as
        /// BackOnApiManageRefundOnReceipt does.
        /// </summary>
        public IBacksOnInsertApiErrors GetApis (BacksOnInsertApiType propertyItem)
        {
            if (!ContainsKey(propertyItem))
            {
                return new BacksOnInsertApiNull();
            }

            return this[propertyItem].ValueApisErrors;
        }
    }
}
