/*
 * Adds Extend on top of IShowMessgeUI and IShowChoiceUI, taking an identifier, a choice flag and
 * the present records.
 */
namespace Albeno.Pos.Discounts {
    using System.Collections.Generic;
    internal interface IModifierAcceptorExtension : IShowMessgeUI, IShowChoiceUI {
        string Extend(string identifier, bool explicitChoice, IList<ReceiptRecord> getPresent);
    }
}
