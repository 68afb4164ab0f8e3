/*
 * BacksReturnedGoods takes a snapshot of a BackCollection's total and its two receipt GUIDs.
 * SetBacksReturnedGoods carries that snapshot together with a flag and a payment id. The payment
 * id is 6 unless the int constructor supplies one. The snapshot stays null until AddBacksItem, and
 * each call replaces any earlier snapshot.
 */
using System;
using Albeno.Pos.ProfitApp;

namespace Albeno.Pos.UI.Forms
{
    class BacksReturnedGoods
    {
        /// <summary>
        /// The values are copied once; decimal and Guid are value types, so later changes to backs
        /// do not show here.
        /// </summary>
        internal BacksReturnedGoods(BackCollection backs)
        {
            Amount = backs.Total;
            GuidReceiptHeader = backs.GuidReceiptHeader;
            GuidReceiptBacksNew = backs.GuidReceiptBacksNew;
        }
        internal decimal Amount { get; private set; }
        internal Guid GuidReceiptHeader { get; private set; }
        internal Guid GuidReceiptBacksNew { get; private set; }
    }
    class SetBacksReturnedGoods
    {
        BacksReturnedGoods backsReturnedGoods;
        BacksReturnedGoodsFlag backsFlag;
        int backsPaymentId = 6;

        internal SetBacksReturnedGoods()
        {
            backsReturnedGoods = null;
            backsPaymentId = 6;
        }
        /// <summary>
        /// Chains to the parameterless constructor, so the payment id stays 6 and the snapshot
        /// stays null.
        /// </summary>
        internal SetBacksReturnedGoods(BacksReturnedGoodsFlag backsFlag) : this()
        {
            this.backsFlag = backsFlag;
        }
        /// <summary>
        /// With this constructor backsFlag keeps its default value.
        /// </summary>
        internal SetBacksReturnedGoods(int backsPaymentId) : this()
        {
            this.backsPaymentId = backsPaymentId;            
        }
        internal void AddBacksItem(BackCollection backs)
        {
            backsReturnedGoods = new BacksReturnedGoods(backs);
        }
        internal int BacksPaymentId
        {
            get { return backsPaymentId; }
        }
        internal BacksReturnedGoods ReturnedGoods
        {
            get { return backsReturnedGoods; }
        }
        internal BacksReturnedGoodsFlag BacksFlag
        {
            get { return backsFlag; }
        }
    }
}
