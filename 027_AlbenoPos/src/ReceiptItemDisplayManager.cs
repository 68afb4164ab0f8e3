/*
 * Contracts for showing a draft's receipt items. A manager holds the draft, clears its items and
 * computes the displayed total. A total-discount helper returns a total with benefit applied and a
 * discount info string. A per-item display computes primary and secondary count, price and amount,
 * and renders each one as text with a given brush and font.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Albeno.Pos.Hosts;
using Albeno.Pos.Discounts;
using Albeno.Pos.CardsServer;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;

namespace Albeno.Pos
{
    /// <summary>
    /// Both enums use implicit values; Empty and All are 0 and are therefore the defaults.
    /// </summary>
    internal enum SendReceiptItemsViaService
    {
        Empty,
        Send
    }

    internal enum DraftTotalDiscountAppliedAnalyticsType
    {
        All,
        Loyalty,
        NonLoyalty
    }

    internal interface IReceiptItemDisplayManager
    {
        void InitializeDraft(Draft draft);
        Boolean DoInvalidate { get; }
        void DraftItemsClear();
        int RowIndex { get; }
        decimal TotalDraft(Decimal itemsTotal);
        String TotalDiscountInfo { get; }
        Draft Draft { get; }
    }

    internal interface IReceiptItemDisplayTotalDiscount
    {
        Decimal TotalWithBenefit(Draft _draft, Decimal _total);
        String DiscountInfo { get; }
    }

    internal interface IReceiptItemDraftDisplay
    {
        void Manage();
        Decimal PrimaryCount { get; }
        Decimal SecondaryCount { get; }
        Decimal PrimaryPrice { get; }
        Decimal SecondaryPrice { get; }
        Decimal PrimaryAmount { get; }
        Single NameTextWidth { get; }
        Boolean HasSecondaryValues { get; }
        /// <summary>
        /// Count text comes in Kpos2Locked and NotKpos2Locked variants for both primary and
        /// secondary rows, while price and amount text have no such split.
        /// </summary>
        void PrimaryCountTextNotKpos2Locked(SolidBrush brush, Font font);
        void SecondaryCountTextNotKpos2Locked(SolidBrush brush, Font font);
        void PrimaryCountTextKpos2Locked(SolidBrush brush, Font font);
        void SecondaryCountTextKpos2Locked(SolidBrush brush, Font font);
        void PrimaryPriceText(SolidBrush brush, Font font);
        void PrimaryAmountText(SolidBrush brush, Font font);
        void SecondaryPriceText(SolidBrush brush, Font font);
    }
}
