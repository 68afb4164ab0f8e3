/*
 * Works out, once at construction, a tag type and an extra line of text from a receipt copy
 * output. Both values are stored in fields and exposed through read-only properties.
 */
namespace Albeno.Pos.UI.Controls
{
    using System;

    internal class SetBottomRightTagHelper
    {
        private Shortcuts.BottomRightTagType getBottomRightTagType;
        private string getAdditionalText;

        internal SetBottomRightTagHelper(Albeno.Pos.LoyaltyWeb.ReceiptCopyOutput flagCashAccount, string prefix)
        {
            SetBottomRightTagHelper helper = this;
            Shortcuts.BottomRightTagType tagType;
            // A cash-account flag of zero gives Normal, and any other value gives CashAccount.
            if (((int) flagCashAccount.FlagCashAccount) == 0)
            {
                tagType = Shortcuts.BottomRightTagType.Normal;
            }
            else
            {
                tagType = Shortcuts.BottomRightTagType.CashAccount;
            }
            helper.getBottomRightTagType = tagType;
            // The text is empty if the fiscal parameter or its buyer id is null. Otherwise the id
            // follows a label: for "13:abc" that label is a Strings.List entry plus "=", and for
            // any other id it is the given prefix.
            this.getAdditionalText = ((flagCashAccount.FiscalParameter != null) && (flagCashAccount.FiscalParameter.BuyerIdWrapped != null)) ? ((flagCashAccount.FiscalParameter.BuyerIdWrapped.StartsWith("13:") ? (Strings.List[0x3b3] + "=") : prefix) + flagCashAccount.FiscalParameter.BuyerIdWrapped) : string.Empty;
        }

        internal string GetAdditionalText =>
            this.getAdditionalText;

        internal Shortcuts.BottomRightTagType GetBottomRightTagType =>
            this.getBottomRightTagType;
    }
}
