/*
 * Holds one typed entry of BacksOnInsertApiItemCollection: a key type plus one payload, which is a
 * bool, a string, a string list or an action. Each typed constructor chains to the parameterless
 * one. The payloads it does not set therefore keep the defaults false, an empty string, an empty
 * StringCollection and a no-op action instead of null.
 */
using System.Collections.Specialized;

namespace Albeno.Pos.ApiComponent
{
    internal class BacksOnInsertApiItem
    {
        private readonly BacksOnInsertApiType itemType;
        private readonly bool valueBool;
        private readonly string valueString;
        private readonly StringCollection valueStringCollection;
        private readonly IBacksOnInsertApiErrors onInsertApiErrors;

        /// <summary>
        /// The defaults let the getters of unused payloads be read without null checks; itemType
        /// keeps the enum's default value here.
        /// </summary>
        public BacksOnInsertApiItem()
        {
            valueBool = false;
            valueString = string.Empty;
            valueStringCollection = new StringCollection();
            onInsertApiErrors = new BacksOnInsertApiNull();
        }

        /// <summary>
        /// A null onInsertApiErrors overwrites the no-op default, so GetApis would then hand back
        /// null instead of an action.
        /// </summary>
        public BacksOnInsertApiItem(BacksOnInsertApiType itemType, IBacksOnInsertApiErrors onInsertApiErrors)
            : this()
        {
            this.itemType = itemType;
            this.onInsertApiErrors = onInsertApiErrors;
        }

        public BacksOnInsertApiItem(BacksOnInsertApiType itemType, bool valueBool)
            : this()
        {
            this.itemType = itemType;
            this.valueBool = valueBool;
        }

        /// <summary>
        /// A null valueString likewise replaces the empty-string default.
        /// </summary>
        public BacksOnInsertApiItem(BacksOnInsertApiType itemType, string valueString)
            : this()
        {
            this.itemType = itemType;
            this.valueString = valueString;
        }

        /// <summary>
        /// The caller's collection is stored by reference, not copied, so later changes to it show
        /// through ValueStringCollection.
        /// </summary>
        public BacksOnInsertApiItem(BacksOnInsertApiType itemType, StringCollection valueStringCollection)
            : this()
        {
            this.itemType = itemType;
            this.valueStringCollection = valueStringCollection;
        }

        public BacksOnInsertApiType ItemType
        {
            get
            {
                return itemType;
            }
        }

        public bool ValueBool
        {
            get
            {
                return valueBool;
            }
        }

        public string ValueString
        {
            get
            {
                return valueString;
            }
        }

        public StringCollection ValueStringCollection
        {
            get
            {
                return valueStringCollection;
            }
        }

        public IBacksOnInsertApiErrors ValueApisErrors
        {
            get
            {
                return onInsertApiErrors;
            }
        }
    }
}
