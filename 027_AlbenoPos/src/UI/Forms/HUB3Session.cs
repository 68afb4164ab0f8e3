namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos.Hosts;
    using System;

    /// <summary>
    /// One bill-payment session: the ZID the host knows it by, its payment orders, the session id
    /// the database gives it (sp_InsertSesijaNalog) and, once authorized, the host's reference mark,
    /// order count and amount for the slip footer.
    /// </summary>
    internal class HUB3Session
    {
        // Fields
        private HUB3ZID zid;
        private HUB3AccountCollection hub3AccountCollection;
        private Guid idSession;
        private HUB3SessionStatus hub3SessionStatus;
        private HUB3FooterPrintNonFiscal hub3FooterPrintNonFiscal;

        // Methods
        public HUB3Session(HUB3ZID _zid)
        {
            this.zid = _zid;
            this.hub3AccountCollection = new HUB3AccountCollection();
            this.idSession = Guid.Empty;
            this.hub3SessionStatus = HUB3SessionStatus.Unauthorized;
            this.hub3FooterPrintNonFiscal = new HUB3FooterPrintNonFiscal(string.Empty, 0, 0.0M);
        }

        public void SetterID(Guid set)
        {
            this.idSession = set;
        }

        /// <summary>
        /// Keeps the host's authorization reply, stores the session status with the reference mark
        /// in the database, and returns null only for an authorized session stored without error;
        /// otherwise the storing error or the host's answer.
        /// </summary>
        public Errors SetAuthorized(HUB3AccountReceived hub3AccountReceived, Host host, string zid, HUB3SessionStatus status)
        {
            this.hub3SessionStatus = status;
            if (status == HUB3SessionStatus.Authorized)
            {
                this.hub3FooterPrintNonFiscal = new HUB3FooterPrintNonFiscal(hub3AccountReceived.ReferentMarker, hub3AccountReceived.KomadaNaloga, hub3AccountReceived.IznosNaloga);
            }

            Errors errors = Host.UpdateSesijaNalog(this.idSession, 0, (int)status, zid, host.User.Ptr, host.ConnectionString, hub3AccountReceived.ReferentMarker, string.Empty);
            if (errors != null)
            {
                return errors;
            }

            if (status != HUB3SessionStatus.Authorized)
            {
                // The host's validation attached to the reply (HUB3Protocol), else its description.
                if (hub3AccountReceived.ErrorsValidation != null)
                {
                    return hub3AccountReceived.ErrorsValidation;
                }
                return new Errors(hub3AccountReceived.Description);
            }
            return null;
        }

        /// <summary>
        /// Number of orders sent for authorization (voided ones are not).
        /// </summary>
        public string GetKomadaNaloga()
        {
            int count = 0;
            foreach (HUB3Account hub3Account in this.hub3AccountCollection)
            {
                if (hub3Account.HUB3AccountStatus != HUB3AccountStatus.Void)
                {
                    count++;
                }
            }
            return count.ToString();
        }

        /// <summary>
        /// Total of the orders in hundredths with leading zeros, the form the slip's amount (IZNOS)
        /// is sent in.
        /// </summary>
        public string GetTotalAsString()
        {
            return ((long)(this.AmountTotal * 100)).ToString("D15");
        }

        // Properties
        public HUB3ZID ZID
        {
            get
            {
                return this.zid;
            }
        }

        public HUB3AccountCollection HUB3AccountCollection
        {
            get
            {
                return this.hub3AccountCollection;
            }
        }

        public Guid IdSession
        {
            get
            {
                return this.idSession;
            }
        }

        public HUB3FooterPrintNonFiscal HUB3FooterPrintNonFiscal
        {
            get
            {
                return this.hub3FooterPrintNonFiscal;
            }
        }

        /// <summary>
        /// Sum of the amounts of the orders that are not voided.
        /// </summary>
        public decimal AmountTotal
        {
            get
            {
                decimal total = 0.0M;
                foreach (HUB3Account hub3Account in this.hub3AccountCollection)
                {
                    if (hub3Account.HUB3AccountStatus != HUB3AccountStatus.Void)
                    {
                        total += hub3Account.HUB3Data.IZNOS_DECIMAL;
                    }
                }
                return total;
            }
        }

        /// <summary>
        /// Sum of the cash fees of the orders that are not voided.
        /// </summary>
        public decimal AmountReimbursementTotal
        {
            get
            {
                decimal total = 0.0M;
                foreach (HUB3Account hub3Account in this.hub3AccountCollection)
                {
                    if (hub3Account.HUB3AccountStatus != HUB3AccountStatus.Void)
                    {
                        total += hub3Account.IznosNaknadeGotovina;
                    }
                }
                return total;
            }
        }
    }
}
