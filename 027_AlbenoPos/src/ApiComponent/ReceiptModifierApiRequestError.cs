/*
 * Pairs an optional error with a property collection for one API request result. Each constructor
 * chains to the parameterless one. The collection is therefore never null and holds zero or one
 * item, keyed by that item's ItemType. The error stays null unless a constructor is given one.
 */
namespace Albeno.Pos.ApiComponent
{
    internal class ReceiptModifierApiRequestError
    {
        private Errors executeRequestError;
        private DraftPropertyItemCollection propertyItemCollection;

        internal ReceiptModifierApiRequestError()
        {
            executeRequestError = null;
            propertyItemCollection = new DraftPropertyItemCollection();
        }

        internal ReceiptModifierApiRequestError(Errors errors)
            : this()
        {
            this.executeRequestError = errors;
        }

        internal ReceiptModifierApiRequestError(DraftPropertyItem draftPropertyitem)
            : this()
        {
            executeRequestError = null;
            // Reading ItemType here means a null item throws a NullReferenceException in this
            // constructor.
            propertyItemCollection.Add(draftPropertyitem.ItemType, draftPropertyitem);
        }

        internal ReceiptModifierApiRequestError(DraftPropertyItem draftPropertyitem, Errors errors)
            : this()
        {
            executeRequestError = errors;
            propertyItemCollection.Add(draftPropertyitem.ItemType, draftPropertyitem);
        }

        internal Errors ExecuteRequestError
        {
            get
            {
                return executeRequestError;
            }
        }

        internal DraftPropertyItemCollection PropertyItemCollection
        {
            get
            {
                return propertyItemCollection;
            }
        }
    }
}
