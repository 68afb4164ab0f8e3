/*
 * Decides which discount types are switched off for each bill closing type. The constructor fills
 * a map from closing type to disabled discounts, either from built-in defaults alone or from
 * configuration merged with them; IsEnabled answers lookups and EnableDisabled changes the map at
 * run time. A discount not listed for a closing type, or a closing type with no entry, counts as
 * enabled.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
    internal class BillClosingMap
    {
        /// <summary>
        /// Closing type to the discount types disabled for it; absence means enabled.
        /// </summary>
        private readonly IDictionary<BillClosingType, IList<DiscountType>> disabled;
        /// <summary>
        /// Modified when a non-empty configuration was supplied; otherwise left at the enum's
        /// default value.
        /// </summary>
        private readonly BillClosingConfigurationType billClosingConfigurationType;

        public BillClosingMap(IList<BillClosingMapper> configuratedList)
        {
            this.disabled = new Dictionary<BillClosingType, IList<DiscountType>>();
            // A null or empty list gets only the defaults for the five built-in closing types.
            if (configuratedList != null && configuratedList.Count > 0)
            {
                this.billClosingConfigurationType = BillClosingConfigurationType.Modified;
                this.OnBillClosingMap(configuratedList);
            }
            else
            {
                AddBillClosingTypeInstitution();
                AddBillClosingTypeInvoice();
                AddBillClosingTypeInvoicePersonOnPayment();
                AddBillClosingTypeInvoicePerson();
                AddBillClosingTypeNormalPreview();
            }
        }

        /// <summary>
        /// Builds entries from configured pairs, then adds defaults for each built-in closing type
        /// the configuration did not mention. A configuration naming only Invoice with MixMatch
        /// disables just MixMatch for Invoice, while Institution, InvoicePerson,
        /// InvoicePersonOnPayment and NormalPreview get their default lists.
        /// </summary>
        private void OnBillClosingMap(IEnumerable<BillClosingMapper> configuratedList)
        {
            // Records which closing types appeared in the configuration, even if their entry is
            // removed later, so no defaults are added for them.
            IList<BillClosingType> billClosingTypes = new List<BillClosingType>();
            BillClosingType closeType;
            DiscountType discountType;
            foreach (var data in configuratedList)
            {
                // An unknown closing type name is rejected like an unknown discount name.
                if (!Enum.TryParse(data.BillClosingTypeMap, out closeType))
                    throw new Exception("OnBillClosingMap configuration not valid!!!");
                // An unknown discount name aborts construction with the same exception.
                try
                {
                    // A null or empty discount name maps to DiscountType.Null.
                    if (string.IsNullOrEmpty(data.DiscountTypeMap))
                        discountType = DiscountType.Null;
                    else
                        discountType = (DiscountType)Enum.Parse(typeof(DiscountType), data.DiscountTypeMap);
                }
                catch
                {
                    throw new Exception("OnBillClosingMap configuration not valid!!!");
                }
                if (!disabled.ContainsKey(closeType))
                {
                    billClosingTypes.Add(closeType);
                    disabled.Add(closeType, new List<DiscountType>());
                }
                // Repeated pairs are stored once.
                if (!disabled[closeType].Contains(discountType))
                {
                    disabled[closeType].Add(discountType);
                }
            }

            // For these four closing types a configured Null entry removes the whole entry; the
            // type still counts as configured, so no defaults follow and every discount stays
            // enabled for it. NormalPreview has no such rule, so a Null entry there just adds Null
            // to its list.
            if (disabled.ContainsKey(BillClosingType.Institution) && disabled[BillClosingType.Institution].Contains(DiscountType.Null)) disabled.Remove(BillClosingType.Institution);
            if (disabled.ContainsKey(BillClosingType.Invoice) && disabled[BillClosingType.Invoice].Contains(DiscountType.Null)) disabled.Remove(BillClosingType.Invoice);
            if (disabled.ContainsKey(BillClosingType.InvoicePerson) && disabled[BillClosingType.InvoicePerson].Contains(DiscountType.Null)) disabled.Remove(BillClosingType.InvoicePerson);
            if (disabled.ContainsKey(BillClosingType.InvoicePersonOnPayment) && disabled[BillClosingType.InvoicePersonOnPayment].Contains(DiscountType.Null)) disabled.Remove(BillClosingType.InvoicePersonOnPayment);

            if (!billClosingTypes.Contains(BillClosingType.Institution)) AddBillClosingTypeInstitution();

            if (!billClosingTypes.Contains(BillClosingType.Invoice)) AddBillClosingTypeInvoice();

            if (!billClosingTypes.Contains(BillClosingType.InvoicePersonOnPayment)) AddBillClosingTypeInvoicePersonOnPayment();

            if (!billClosingTypes.Contains(BillClosingType.InvoicePerson)) AddBillClosingTypeInvoicePerson();

            if (!billClosingTypes.Contains(BillClosingType.NormalPreview)) AddBillClosingTypeNormalPreview();
        }

        /// <summary>
        /// Each refusal is logged at info level.
        /// </summary>
        public bool IsEnabled(BillClosingType closing, DiscountType discount)
        {
            if (disabled.ContainsKey(closing) && disabled[closing].Contains(discount))
            {
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("DiscountType.{0} is disabled for BillClosingType.{1}", discount, closing);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disabling for a closing type that has no entry creates its entry.
        /// </summary>
        public void EnableDisabled(BillClosingType closing, DiscountType discount, bool enable)
        {

            // Enabling removes the discount and leaves the closing type's list in place, even if
            // empty; disabling adds it only if absent. Exceptions are logged at info level and not
            // rethrown.
            try
            {
                if (enable)
                {
                    if (this.disabled.ContainsKey(closing) && this.disabled[closing].Contains(discount))
                    {
                        this.disabled[closing].Remove(discount);
                    }
                }
                else
                {
                    bool isPresent = (this.disabled.ContainsKey(closing) && this.disabled[closing].Contains(discount));
                    if (!isPresent)
                    {
                        if (!this.disabled.ContainsKey(closing)) this.disabled.Add(closing, new List<DiscountType>());
                        this.disabled[closing].Add(discount);
                    }
                }

            }
            catch (Exception e)
            {
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("Exception Error!  BillClosingMap.Master.buttonAdministrativeBan /ModifyDraft(draft, host.User.Point.InvoiceClosingBill.BillClosingTypeOnInvoice)/ enable={0}, error=.{1}",
                        enable, e.Message);
                }
            }
        }

        /// <summary>
        /// Each of these helpers uses Dictionary.Add, so it may run only while the map has no entry
        /// for its closing type; the constructor and OnBillClosingMap call them only in that case.
        /// </summary>
        private void AddBillClosingTypeInvoicePerson()
        {
            this.disabled.Add(BillClosingType.InvoicePerson, new List<DiscountType>());
            this.disabled[BillClosingType.InvoicePerson].Add(DiscountType.SuperCardRedemption);
            this.disabled[BillClosingType.InvoicePerson].Add(DiscountType.StartLife);
        }

        private void AddBillClosingTypeNormalPreview()
        {
            this.disabled.Add(BillClosingType.NormalPreview, new List<DiscountType>());
            this.disabled[BillClosingType.NormalPreview].Add(DiscountType.SuperCardRedemption);
            this.disabled[BillClosingType.NormalPreview].Add(DiscountType.StartLife);
        }

        /// <summary>
        /// Institution's default list without LoyaltyDraft and LoyaltySingleTradeItem.
        /// </summary>
        private void AddBillClosingTypeInvoicePersonOnPayment()
        {
            this.disabled.Add(BillClosingType.InvoicePersonOnPayment, new List<DiscountType>());
            this.disabled[BillClosingType.InvoicePersonOnPayment].Add(DiscountType.BillDiscount);
            this.disabled[BillClosingType.InvoicePersonOnPayment].Add(DiscountType.ConditionedDiscount);
            this.disabled[BillClosingType.InvoicePersonOnPayment].Add(DiscountType.MixMatch);
            this.disabled[BillClosingType.InvoicePersonOnPayment].Add(DiscountType.BarcodeBill);
            this.disabled[BillClosingType.InvoicePersonOnPayment].Add(DiscountType.BarcodeTradeItem);
            this.disabled[BillClosingType.InvoicePersonOnPayment].Add(DiscountType.BarcodeTradeItemChoice);
            this.disabled[BillClosingType.InvoicePersonOnPayment].Add(DiscountType.BarcodeTradeItemFinalPrice);
            this.disabled[BillClosingType.InvoicePersonOnPayment].Add(DiscountType.TradeItemQuantityDiscount);
            this.disabled[BillClosingType.InvoicePersonOnPayment].Add(DiscountType.BarcodeTradeItemQuantity);
            this.disabled[BillClosingType.InvoicePersonOnPayment].Add(DiscountType.LoyaltyDiscount);
            this.disabled[BillClosingType.InvoicePersonOnPayment].Add(DiscountType.ConditionedDiscountByGroups);
            this.disabled[BillClosingType.InvoicePersonOnPayment].Add(DiscountType.SuperCardRedemption);
            this.disabled[BillClosingType.InvoicePersonOnPayment].Add(DiscountType.StartLife);
        }

        /// <summary>
        /// Institution's default list except that BillDiscount and SuperCardRedemption stay
        /// enabled.
        /// </summary>
        private void AddBillClosingTypeInvoice()
        {
            this.disabled.Add(BillClosingType.Invoice, new List<DiscountType>());
            this.disabled[BillClosingType.Invoice].Add(DiscountType.ConditionedDiscount);
            this.disabled[BillClosingType.Invoice].Add(DiscountType.MixMatch);
            this.disabled[BillClosingType.Invoice].Add(DiscountType.BarcodeBill);
            this.disabled[BillClosingType.Invoice].Add(DiscountType.BarcodeTradeItem);
            this.disabled[BillClosingType.Invoice].Add(DiscountType.BarcodeTradeItemChoice);
            this.disabled[BillClosingType.Invoice].Add(DiscountType.BarcodeTradeItemFinalPrice);
            this.disabled[BillClosingType.Invoice].Add(DiscountType.TradeItemQuantityDiscount);
            this.disabled[BillClosingType.Invoice].Add(DiscountType.BarcodeTradeItemQuantity);
            this.disabled[BillClosingType.Invoice].Add(DiscountType.LoyaltyDiscount);
            this.disabled[BillClosingType.Invoice].Add(DiscountType.LoyaltyDraft);
            this.disabled[BillClosingType.Invoice].Add(DiscountType.LoyaltySingleTradeItem);
            this.disabled[BillClosingType.Invoice].Add(DiscountType.ConditionedDiscountByGroups);
            this.disabled[BillClosingType.Invoice].Add(DiscountType.StartLife);

        }

        /// <summary>
        /// The widest default list: it holds every discount the other defaults disable.
        /// </summary>
        private void AddBillClosingTypeInstitution()
        {
            this.disabled.Add(BillClosingType.Institution, new List<DiscountType>());
            this.disabled[BillClosingType.Institution].Add(DiscountType.BillDiscount);
            this.disabled[BillClosingType.Institution].Add(DiscountType.ConditionedDiscount);
            this.disabled[BillClosingType.Institution].Add(DiscountType.MixMatch);
            this.disabled[BillClosingType.Institution].Add(DiscountType.BarcodeBill);
            this.disabled[BillClosingType.Institution].Add(DiscountType.BarcodeTradeItem);
            this.disabled[BillClosingType.Institution].Add(DiscountType.BarcodeTradeItemChoice);
            this.disabled[BillClosingType.Institution].Add(DiscountType.BarcodeTradeItemFinalPrice);
            this.disabled[BillClosingType.Institution].Add(DiscountType.TradeItemQuantityDiscount);
            this.disabled[BillClosingType.Institution].Add(DiscountType.BarcodeTradeItemQuantity);
            this.disabled[BillClosingType.Institution].Add(DiscountType.LoyaltyDiscount);
            this.disabled[BillClosingType.Institution].Add(DiscountType.LoyaltyDraft);
            this.disabled[BillClosingType.Institution].Add(DiscountType.LoyaltySingleTradeItem);
            this.disabled[BillClosingType.Institution].Add(DiscountType.ConditionedDiscountByGroups);
            this.disabled[BillClosingType.Institution].Add(DiscountType.SuperCardRedemption);
            this.disabled[BillClosingType.Institution].Add(DiscountType.StartLife);
        }

        /// <summary>
        /// Lets callers tell whether the map came from configuration.
        /// </summary>
        public BillClosingConfigurationType ClosingConfigurationType
        {
            get
            {
                return this.billClosingConfigurationType;
            }
        }
    }

    /// <summary>
    /// One configured pair of names, parsed by OnBillClosingMap; a null or empty discount name
    /// becomes DiscountType.Null.
    /// </summary>
    internal class BillClosingMapper
    {
        private string billClosingTypeMap;
        private string discountTypeMap;

        internal BillClosingMapper(string billClosingTypeMap, string discountTypeMap)
        {
            this.billClosingTypeMap = billClosingTypeMap;
            this.discountTypeMap = discountTypeMap;
        }

        internal string BillClosingTypeMap
        {
            get { return billClosingTypeMap; }
        }

        internal string DiscountTypeMap
        {
            get { return discountTypeMap; }
        }
    }
}
