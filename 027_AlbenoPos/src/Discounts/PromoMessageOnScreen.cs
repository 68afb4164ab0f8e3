/*
 * Holds an on-screen promotional message: its text, type and display flag, plus the discount id
 * and print-slip count that decide whether it shows. ShowOnScreen is false when its flag is off
 * and otherwise returns MessageDisplayCounter, which consults the database at most once per
 * discount id.
 */
namespace Albeno.Pos.Discounts
{
    using Albeno.Pos.Hosts;

    internal class PromoMessageOnScreen
    {
        #region Fields 
        private string text;
        private bool showOnScreen;
        private short onCountPrintSlip;
        private int idDiscount;
        private PromoMessageOnScreenType typePromoMessage;
        private bool messageDisplayCounter;
        #endregion
        
        public PromoMessageOnScreen()
        {
        }

        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }

        /// <summary>
        /// When IdDiscount is positive and OnCountPrintSlip is zero, the result is true and nothing
        /// changes. Otherwise a positive IdDiscount triggers the stored procedure, whose first cell
        /// is cached as a bool, or as false if it cannot be read as one. IdDiscount is then reset
        /// to 0, so the next read returns the cached value. The property has no setter, so only
        /// this lookup changes the value.
        /// </summary>
        public bool MessageDisplayCounter
        {
            get
            {
                if (this.IdDiscount > 0)
                {
                    if (this.OnCountPrintSlip == 0)
                    {
                        return true;
                    }

                    using (
                        DataSetErrorInfo dsDb =
                            Sql.KreirajDatasetErrorInfoPodaci(
                                "sp_GetAkcijaKuponPorukaBrojacStampe",
                                new object[,] { { "@pk_id", this.IdDiscount } },
                                false,
                                "hubie"))
                    {
                        this.IdDiscount = 0;

                        try
                        {
                            this.messageDisplayCounter = (bool)dsDb.Tables[0].Rows[0][0];
                        }
                        catch
                        {
                            this.messageDisplayCounter = false;
                        }
                    }
                }

                return this.messageDisplayCounter;
            }
        }

        public bool ShowOnScreen
        {
            get
            {
                if (this.showOnScreen == false)
                {
                    return false;
                }

                return this.MessageDisplayCounter;
            }

            set { this.showOnScreen = value; }
        }

        public short OnCountPrintSlip
        {
            get { return this.onCountPrintSlip; }
            set { this.onCountPrintSlip = value; }
        }

        public int IdDiscount
        {
            get { return this.idDiscount; }
            set { this.idDiscount = value; }
        }

        public PromoMessageOnScreenType TypePromoMessage
        {
            get { return this.typePromoMessage; }
            set { this.typePromoMessage = value; }
        }
    }
}
