using System;

namespace Albeno.Pos
{
    /// <summary>
    /// Cash on cashback parametri transakcije
    /// </summary>
    [Serializable]
    internal class PaymentsCashBack
    {
        /// <summary>
        /// Autentifikacioni id transakcije
        /// </summary>
        public long Pk_Id { get; set; }


        /// <summary>
        /// RequestId, generise se prilikom slanja zahteva Profit Appu i u odogovoru ga vraca Profit App 
        /// </summary>
        public String RequestId { get; set; }
    
        /// <summary>
        /// Id odobrene transakcije
        /// </summary>
        public long TransactionId { get; set; }
        /// <summary>
        /// Cashback Transaction Fee
        /// </summary>
        public decimal TransactionFee { get; set; }
        /// <summary>
        /// Ukupan Cashback od svih transakcija
        /// </summary>
        public decimal CashBack { get; set; }
        /// <summary>
        /// Valuta u kojoj je data ova transakcija
        /// </summary>
        public String Currency { get; set; }

        /// <summary>
        /// Koji request je trenutno u toku
        /// </summary>
        public Albeno.Pos.ProfitApp.ProfitAppRequestType AppRequestType { get; set; }

        /// <summary>
        /// Brojevi kartice /Barkod
        /// </summary>
        public ProfitAppAPIv2.ProfitAppPaymentParameter RequestParameter { get; set; }

        /// <summary>
        /// Osnovica za placanje na kesu za Profit App
        /// </summary>
        public decimal CashbackBaseAmountPayment { get; set; }

        /// <summary>
        /// Payload informacija za Profit App
        /// </summary>
        public string PayLoad { get; set; }

    }
}
