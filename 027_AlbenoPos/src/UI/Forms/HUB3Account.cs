/*
 * Tracks one payment order within a session: its form data, its position number, the database
 * header id, the last response received for it, and a status derived from that response.
 * SetterHUB3AccountReceived stores a response. For validation and void replies it also moves the
 * status through SetterStatus, which writes the new status to the database under HeaderId.
 * HeaderId therefore has to be assigned before any response arrives, or the update goes out with
 * id 0. The receipt builder reads the date, data, status and fee back through the properties.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos.Hosts;
    using System;

    internal class HUB3Account
    {
        // Fields
        private System.DateTime dateTransation;
        private long headerId;
        private HUB3Data hub3Data;
        private HUB3AccountReceived hub3AccountReceived;
        private HUB3AccountStatus hub3AccountStatus;
        private int redniBroj;

        // Methods
        public HUB3Account(int _redniBroj, HUB3Data _hub3Data, HUB3AccountReceived _hub3AccountReceived)
        {
            this.redniBroj = _redniBroj;
            this.hub3Data = _hub3Data;
            this.hub3AccountReceived = _hub3AccountReceived;
            // Each order starts as Neutral; only a response or a direct SetterStatus call changes
            // it.
            this.hub3AccountStatus = HUB3AccountStatus.Neutral;
        }

        public Errors SetterHUB3AccountReceived(HUB3AccountReceived set, Host host, string zid)
        {
            Errors errors = null;
            this.hub3AccountReceived = set;
            // Transaction types other than the three cases below only replace the stored response:
            // no status change is written and null is returned.
            switch (this.hub3AccountReceived.HUB3ResponceTransactionType)
            {
                case HUB3ResponceTransactionType.CheckAccount:
                    // Code "000" marks success. For a validation, any other code is stored as
                    // ValidatedFalse.
                    errors = this.SetterStatus(host, zid, (this.hub3AccountReceived.ResponceCode == "000") ? HUB3AccountStatus.ValidatedOk : HUB3AccountStatus.ValidatedFalse);
                    break;

                case HUB3ResponceTransactionType.VoidAccount:
                case HUB3ResponceTransactionType.VoidSession:
                    // A void reply with any code other than "000" leaves the status as it was and
                    // returns null, so a failed void is not recorded.
                    if (this.hub3AccountReceived.ResponceCode == "000")
                    {
                        errors = this.SetterStatus(host, zid, HUB3AccountStatus.Void);
                    }
                    break;
            }
            return errors;
        }

        public Errors SetterStatus(Host host, string zid, HUB3AccountStatus status)
        {
            // The field is set before the database call, so the in-memory status changes even when
            // the update reports errors.
            this.hub3AccountStatus = status;
            return Host.UpdateSesijaNalog(Guid.Empty, this.headerId, (int)this.hub3AccountStatus, zid, host.User.Ptr, host.ConnectionString, string.Empty, string.Empty);
        }

        public void SetterValidatedPaid()
        {
            this.dateTransation = System.DateTime.Now;
        }

        // Properties
        public System.DateTime DateTransation
        {
            get
            {
                // 0x7d0 is 2000. A field that was never assigned holds DateTime's default of year
                // 1, so until SetterValidatedPaid or the setter runs, each read returns the
                // current time and two reads can differ.
                if (this.dateTransation.Year < 0x7d0)
                {
                    return System.DateTime.Now;
                }
                return this.dateTransation;
            }
            set
            {
                this.dateTransation = value;
            }
        }

        public long HeaderId
        {
            get
            {
                return this.headerId;
            }
            set
            {
                this.headerId = value;
            }
        }

        public HUB3AccountReceived Hub3AccountReceived
        {
            get
            {
                return this.hub3AccountReceived;
            }
        }

        public HUB3AccountStatus HUB3AccountStatus
        {
            get
            {
                return this.hub3AccountStatus;
            }
        }

        public HUB3Data HUB3Data
        {
            get
            {
                return this.hub3Data;
            }
        }

        public string IsCheckedLabel
        {
            get
            {
                if (this.hub3AccountStatus != HUB3AccountStatus.ValidatedOk)
                {
                    return "[NE]";
                }
                return "[DA]";
            }
        }

        public string IsVoidLabel
        {
            get
            {
                if (this.hub3AccountStatus != HUB3AccountStatus.Void)
                {
                    return "[NE]";
                }
                return "[DA]";
            }
        }

        public decimal IznosNaknadeGotovina
        {
            get
            {
                decimal amountReimbursementCash;
                try
                {
                    // A missing response, or any exception while reading its fee, yields 0, which
                    // the receipt builder then prints and adds as the fee.
                    amountReimbursementCash = (this.hub3AccountReceived == null) ? 0M : this.hub3AccountReceived.AmountReimbursementCash;
                }
                catch
                {
                    amountReimbursementCash = 0M;
                }
                return amountReimbursementCash;
            }
        }

        public int RedniBroj
        {
            get
            {
                return this.redniBroj;
            }
            set
            {
                this.redniBroj = value;
            }
        }
    }
}
