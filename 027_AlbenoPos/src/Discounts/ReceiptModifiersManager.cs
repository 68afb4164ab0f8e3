/*
 * Composite receipt modifier. It forwards most calls to two lists, running the global modifiers
 * (loaded by RefreshGlobal) first and then the per-receipt modifiers (loaded by RefreshModifiers);
 * some calls use only the per-receipt list. ModifyDraft and ModifyReceipt ask a BillClosingMap,
 * built once from the host's configuration, whether each modifier's discount type is enabled for
 * the bill closing type; EnableDisabled changes that map at runtime. The assistant and the
 * manualDisplay list are passed to the host on refresh. The list holds the barcode discounts that
 * Show and DiscountBarCode read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Controls;
using System.Windows.Forms;

namespace Albeno.Pos.Discounts
{
    [System.Serializable]
    internal class ReceiptModifiersManager : IReceiptModifier, IModifierActivator, IModifierAcceptor, Albeno.Pos.LoyaltyWeb.IModifierAcceptorOnLineAuthorization, IBarCodeDiscountManualShow, IReceiptModifierError
    {
        private readonly Host host;
        private IList<IReceiptModifier> global;
        private IList<IReceiptModifier> modifiers;
        /// <summary>
        /// Set only by Activate and Deactivate and read through IsActive. It is set regardless of
        /// whether any modifier took part.
        /// </summary>
        private bool active;
        private readonly BillClosingMap map;
        private readonly IModifierAcceptorAssistant assistant;
        private readonly IList<IDiscountBarCode> manualDisplay;

        public ReceiptModifiersManager(Host host)
        {
            this.host = host;
            global = new List<IReceiptModifier>();
            modifiers = new List<IReceiptModifier>();
            // The closing map is read from the host only here, so later configuration changes
            // reach it only through EnableDisabled.
            IList<BillClosingMapper> closingMappingConfta = new List<BillClosingMapper>();
            host.GetBillClosingMapConfiguration(closingMappingConfta);
            map = new BillClosingMap(closingMappingConfta);
            assistant = new BarcodeBillDiscountAcceptorAssistantFactory().Create(host);
            manualDisplay = new List<IDiscountBarCode>();
        }

        public void RefreshGlobal(Receipts receipts, DiscountForcedConfigurationCollection discountForcedParametersCollection)
        {
            global = host.GetActiveGlobalReceiptModifiers(receipts, assistant, discountForcedParametersCollection, manualDisplay);
        }

        public void RefreshModifiers(Receipts receipts)
        {
            assistant.Reset();
            // The list handed to RefreshGlobal is this same object, so entries added to it then
            // are dropped here.
            manualDisplay.Clear();
            modifiers = host.GetActiveReceiptModifiers(receipts, assistant, manualDisplay);
        }

        /// <summary>
        /// Returns the first manual entry whose detail barcode matches, as the discount name and
        /// item name on two lines, or an empty string when nothing matches.
        /// </summary>
        public string Show(string barcode)
        {
            string display = string.Empty;
            foreach (IDiscountBarCode item in manualDisplay)
            {
                foreach (DiscountBarCodeDetail detail in item.DiscountBarCodeDetails)
                {
                    if (detail.BarCode == barcode)
                    {
                        display = item.Name + System.Environment.NewLine + detail.NameItem;
                        return display;
                    }
                }
            }

            return display;
        }

        #region IReceiptModifier Members

        public DiscountType Discount
        {
            get { return DiscountType.Null; }
        }

        /// <summary>
        /// Modify, Reverse and the activation calls do not consult the map: every modifier in both
        /// lists is called.
        /// </summary>
        public void Modify()
        {
            Modify(global);
            Modify(modifiers);
        }

        private void Modify(IEnumerable<IReceiptModifier> modifiers)
        {
            foreach (IReceiptModifier modifier in modifiers)
            {
                modifier.Modify();
            }
        }

        public void Reverse()
        {
            Reverse(global);
            Reverse(modifiers);
        }

        private void Reverse(IEnumerable<IReceiptModifier> modifiers)
        {
            foreach (IReceiptModifier modifier in modifiers)
            {
                modifier.Reverse();
            }
        }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
        {
            ModifyReceipt(global, billClosing, receipt);
            ModifyReceipt(modifiers, billClosing, receipt);
        }

        public void ModifyReceipt(IEnumerable<IReceiptModifier> modifiers, BillClosingType billClosing, Receipt receipt)
        {
            foreach (IReceiptModifier modifier in modifiers)
            {
                // The map decides with the real closing type, but each enabled modifier then
                // receives Normal.
                if (map.IsEnabled(billClosing, modifier.Discount))
                {
                    modifier.ModifyReceipt(BillClosingType.Normal, receipt);
                }
            }
        }

        public void EnableDisabled(DiscountType discountType, BillClosingType billClosing, bool active)
        {
            map.EnableDisabled(billClosing, discountType, active);
        }

        public void ReverseReceipt(Receipt receipt)
        {
            ReverseReceipt(global, receipt);
            Errors globalError = ErrorOccurred;
            ReverseReceipt(modifiers, receipt);
            if (ErrorOccurred == null)
            {
                ErrorOccurred = globalError;
            }
        }

        /// <summary>
        /// Null means no error. Only errors from SuperCardRedemptionReceiptModifier instances are
        /// collected.
        /// </summary>
        public Errors ErrorOccurred { get; private set; }

        public void ReverseReceipt(IEnumerable<IReceiptModifier> modifiers, Receipt receipt)
        {
            // Cleared on each call. ReverseReceipt runs the global list and then the per-receipt
            // list, keeping the global error when the per-receipt list reports none, and a later
            // card error overwrites an earlier one.
            ErrorOccurred = null;

            foreach (IReceiptModifier modifier in modifiers)
            {
                modifier.ReverseReceipt(receipt);
                var smd = modifier as SuperCardRedemptionReceiptModifier;
                if (smd != null && smd.ErrorOccurred != null)
                {
                    ErrorOccurred = smd.ErrorOccurred;
                }
            }
        }

        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            ModifyDraft(global, billClosing, draft);
            ModifyDraft(modifiers, billClosing, draft);
        }

        /// <summary>
        /// Modifiers run in list order, so a later one sees the prices and OriginOff marks that
        /// earlier ones left on the draft.
        /// </summary>
        public void ModifyDraft(IEnumerable<IReceiptModifier> modifiers, BillClosingType billClosing, Draft draft)
        {
            foreach (IReceiptModifier modifier in modifiers)
            {
                if (map.IsEnabled(billClosing, modifier.Discount))
                {
                    modifier.ModifyDraft(billClosing, draft);
                }
            }
        }

        #endregion
        
        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
            Activate(global, identifier, loyaltyCardValidator);
            Activate(modifiers, identifier, loyaltyCardValidator);
            active = true;
        }

        private void Activate(IEnumerable<IReceiptModifier> modifiers, string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
            foreach (IReceiptModifier modifier in modifiers)
            {
                IModifierActivator modifierActivator = modifier as IModifierActivator;
                if (modifierActivator != null)
                {
                    modifierActivator.Activate(identifier, loyaltyCardValidator);
                }
            }
        }

        /// <summary>
        /// Returns an empty list unless the sector's loyalty card is SuperCard and barcodes were
        /// given. Each per-receipt modifier that supports online authorization is asked for its
        /// online list with null. For each input barcode, a modifier adds at most one entry,
        /// because the inner loop breaks on the first IsOnLineCheck match. A barcode matched by two
        /// modifiers therefore appears twice. Any exception yields an empty list.
        /// </summary>
        public IList<BarCodeDiscountOnLine> BarCodesDiscountOnLine(IList<string> barcodeList)
        {
            try
            {
                IList<BarCodeDiscountOnLine> DLL = new List<BarCodeDiscountOnLine>();
                if (host.User.Point.Sector.LoyaltyCard != LoyaltyCardType.SuperCard || barcodeList.Count == 0)
                    return DLL;
                foreach (IReceiptModifier modifier in this.modifiers)
                {
                    IModifierAcceptorOnLineAuthorization mod = modifier as IModifierAcceptorOnLineAuthorization;
                    if (mod != null)
                    {
                        var onLineList = mod.BarCodesDiscountOnLine(null);
                        if (onLineList != null)
                            foreach (string itemBarCode in barcodeList)
                               foreach (var item in onLineList)
                                 if (BarCodeDiscountOnLineSeries.IsOnLineCheck(item, itemBarCode)) 
                                 {
                                     DLL.Add(new BarCodeDiscountOnLine(new BillDiscountBarcode(itemBarCode), true, ""));
                                     break;
                                 }
                     
                    }
                }
                return DLL;
            }
            catch
            {
                return new List<BarCodeDiscountOnLine>();
            }
        }

        /// <summary>
        /// Only the per-receipt list is checked, and only modifiers implementing
        /// IModifierLoyaltyCard are asked.
        /// </summary>
        public void RegisterLoyaltySuperCardValidator(ILoyaltyCardValidator loyaltyCardValidator, IWin32Window owner)
        {

            foreach (IReceiptModifier modifier in this.modifiers)
            {
                IModifierLoyaltyCard modifierActivator = modifier as IModifierLoyaltyCard;
                if (modifierActivator != null)
                {
                    modifierActivator.CheckLoyaltyCardActive(loyaltyCardValidator, owner);
                }
            }
        }




        public void Deactivate()
        {
            Deactivate(global);
            Deactivate(modifiers);
            active = false;
        }

        private void Deactivate(IEnumerable<IReceiptModifier> modifiers)
        {
            foreach (IReceiptModifier modifier in modifiers)
            {
                IModifierActivator modifierActivator = modifier as IModifierActivator;
                if (modifierActivator != null)
                {
                    modifierActivator.Deactivate();
                }
            }
        }

        public void OnReverseClear()
        {
            // Nothing is cleared in either list while SCO.Configuration.JE_SCO is true.
            if (Albeno.Pos.SCO.Configuration.JE_SCO)
            {
                return;
            }
            OnReverseClear(global);
            OnReverseClear(modifiers);
        }

        private void OnReverseClear(IEnumerable<IReceiptModifier> modifiers)
        {
            foreach (IReceiptModifier modifier in modifiers)
            {
                IReceiptModifierInitializator initializator = modifier as IReceiptModifierInitializator;
                if (initializator != null)
                {
                    initializator.OnReverseClear();
                }
            }
        }

        public bool IsActive
        {
            get { return active; }
        }

        /// <summary>
        /// Global acceptors are tried first. A NotAcceptableException from them is swallowed and
        /// the per-receipt list is tried; any other exception propagates. If no per-receipt
        /// acceptor accepts either, the exception with code 434 reaches the caller.
        /// </summary>
        public ModifierAcceptorInfo Accept(string identifier, IModifierAcceptorExtension extension)
        {
            try
            {
                return Accept(global, identifier, extension);
            }
            catch (NotAcceptableException)
            {
            }
            return Accept(modifiers, identifier, extension);
        }

        /// <summary>
        /// The first acceptor that returns wins, and later acceptors are not asked.
        /// </summary>
        private ModifierAcceptorInfo Accept(IEnumerable<IReceiptModifier> modifiers, string identifier, IModifierAcceptorExtension dialogOwner)
        {
            foreach (IReceiptModifier modifier in modifiers)
            {
                IModifierAcceptor modifierAcceptor = modifier as IModifierAcceptor;
                if (modifierAcceptor != null)
                {
                    try
                    {
                        ModifierAcceptorInfo info = modifierAcceptor.Accept(identifier, dialogOwner);
                        return info;
                    }
                    catch (NotAcceptableException)
                    {
                    }
                }
            }
            throw new NotAcceptableException("None of the IModifierAcceptors has accepted the identifier.", 434);
        }

        /// <summary>
        /// Every acceptor in both lists is told to deactivate the identifier, whether or not it was
        /// the one that accepted it.
        /// </summary>
        public void Deactivate(string identifier)
        {
            Deactivate(global, identifier);
            Deactivate(modifiers, identifier);
        }

        private void Deactivate(IEnumerable<IReceiptModifier> modifiers, string identifier)
        {
            foreach (IReceiptModifier modifier in modifiers)
            {
                IModifierAcceptor modifierAcceptor = modifier as IModifierAcceptor;
                if (modifierAcceptor != null)
                {
                    modifierAcceptor.Deactivate(identifier);
                }
            }
        }

        #region IModifierAcceptorAssistant Members

        public string ConnectionString
        {
            get { return host.ConnectionString; }
        }

        #endregion
        /// <summary>
        /// Returns the live list, not a copy. A later RefreshModifiers replaces the field, so a
        /// reference taken earlier keeps the old list.
        /// </summary>
        public IList<IReceiptModifier> GetModifiers
        {
            get { return modifiers; }
        }

        public BillClosingConfigurationType GetBillClosingConfigurationType
        {
            get { return map.ClosingConfigurationType; }
        }

        /// <summary>
        /// BarcodeBill and BarcodeTradeItem each return a new list of the matching entry type,
        /// filtered to entries that allow manual entry. Any other type returns the manualDisplay
        /// list itself, unfiltered.
        /// </summary>
        public IList<IDiscountBarCode> DiscountBarCode(DiscountType discountType)
        {
            if (discountType == DiscountType.BarcodeBill)
            {
                IList<DiscountBarCodeBillDiscount> manualDisplayBill = manualDisplay.Select(x => x as DiscountBarCodeBillDiscount).Where(y => y != null).ToList();
                return manualDisplayBill.Select(x => (IDiscountBarCode)x).Where(y => y.AllowManual).ToList();
            }

            if (discountType == DiscountType.BarcodeTradeItem)
            {
                IList<DiscountBarCodeTradeItemDiscount> manualDisplayTradeItem = manualDisplay.Select(x => x as DiscountBarCodeTradeItemDiscount).Where(y => y != null).ToList();
                return manualDisplayTradeItem.Select(x => (IDiscountBarCode)x).Where(y => y.AllowManual).ToList();
            }

            return manualDisplay;
        }
    }
}
