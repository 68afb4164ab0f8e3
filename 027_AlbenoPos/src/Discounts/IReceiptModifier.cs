namespace Albeno.Pos.Discounts;

using System;

    internal interface IReceiptModifier
    {
        /// <summary>
        /// Kept only for older callers; new code goes through ModifyDraft.
        /// </summary>
        [Obsolete("Please, use ModifyDraft instead of Modify()")]
        void Modify();                                                                  //Prodavac je stisnuo Close bill, nakon OnHold, ili samim tim sistem automatski zatvara racun
        [Obsolete("This is the operation opposite to Modify(), so it's obsolete as such.")]
        void Reverse();                                                                 //Prodavac je na ovu akciju uleteo u OnHold, pa je zovemo nazad

        /// <summary>
        /// Called when the bill is closed, either by the seller after OnHold or automatically by
        /// the system.
        /// </summary>
        void ModifyReceipt(BillClosingType billClosing, Receipt receipt);               //Prodavac je stisnuo Close bill, nakon OnHold, ili samim tim sistem automatski zatvara racun
        /// <summary>
        /// Undoes ModifyReceipt when the seller goes back into OnHold.
        /// </summary>
        void ReverseReceipt(Receipt receipt);                                           //Prodavac je na ovu akciju uleteo u OnHold, pa je zovemo nazad

        void ModifyDraft(BillClosingType billClosing, Draft draft);

        DiscountType Discount { get; }
    }
