/*
 * Picks the exceptional-items builder for a receipt. GiftCardItem gets a builder that loads its
 * gift-card service item through the host. Every other type gets a builder with empty values.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    class ExceptionalItemsOnReceiptFactory
    {
        public static IExceptionalItemsOnReceipt Create(Host host, ExceptionalItemsOnReceiptType exceptionalItemsOnReceiptType)
        {
            switch (exceptionalItemsOnReceiptType)
            {
                case ExceptionalItemsOnReceiptType.GiftCardItem:
                    {
                        return new GiftCardServiceExceptionalItemsOnReceiptBuilder(host);
                    }
                default:
                    {
                        return new NoneExceptionalItemsOnReceiptBuilder();
                    }
            }
        }
    }
}
