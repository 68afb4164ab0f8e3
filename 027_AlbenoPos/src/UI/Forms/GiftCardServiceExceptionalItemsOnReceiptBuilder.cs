/*
 * Sets up the gift-card service line for a receipt from the point's gift-card static item setting.
 * The setting is split on '#': the first field is the service barcode, and a second field of "1"
 * turns off the barcode mask. When a barcode is present, the builder passes itself and that
 * barcode to host.GetItemByPtr. The message is a fixed entry from the string list.
 */
using System;

using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Gift Card Torlevik Service line filter on POS firskal receipt
    /// </summary>
    class GiftCardServiceExceptionalItemsOnReceiptBuilder : IExceptionalItemsOnReceipt
    {
        public Host host;

        public Int32 Id { get; set; }
        public Int32 IdEan { get; set; }
        public String Barcode { get; set; }
        public String Name { get; set; }
        public Decimal Count { get; set; }
        public Int32 FkSt22 { get; set; }

        public string Message { get { return Strings.List[745]; } }
        public Boolean HasBarCodeMask { get { return hasBarCodeMask; } }
     
        /// <summary>
        /// Stays true unless the setting's second field is exactly "1".
        /// </summary>
        private bool hasBarCodeMask = true;

        internal GiftCardServiceExceptionalItemsOnReceiptBuilder(Host host)
        {
            this.host = host;
            Init();
        }

        private void Init()
        {
            // For example, "123#1" gives barcode "123" with the mask off, and "123" alone keeps
            // the mask on.
            string[] cardServices = host.User.Point.StaticItems.GetString(StaticItemType.GiftCard).ToString().Split('#');

            try
			{
                // An empty setting splits into one empty field, so Init returns with the defaults
                // and no item lookup.
                if (cardServices.Length == 0 || cardServices[0] == string.Empty)
                { return; }    
            }
            catch 
			{
			    return;
			}
            
            
            if (cardServices.Length > 1)
            {
                hasBarCodeMask = (cardServices[1] != "1");
            }

            var barcodeService = cardServices[0];
            if(barcodeService.Length > 0)
            {
                host.GetItemByPtr(this, barcodeService, 2634);
            }
        }
    }
}
