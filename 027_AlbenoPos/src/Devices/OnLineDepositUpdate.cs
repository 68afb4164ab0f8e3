/*
 * Handles a deposit correction request under on-line fiscalization. Validate reads the day's total
 * sale from the host. With no sale, it opens the deposits form for a deposit-in correction,
 * provided the sector's deposit-in configuration is not validated. With sales, it opens the form
 * for a deposit out. Both form paths return an Errors object with an empty message rather than
 * null, so the result is non-null even after the form closes normally.
 */
using System.Windows.Forms;

namespace Albeno.Pos.Devices
{
    internal class OnLineDepositUpdate : IOnLineDepositUpdate
    {
        private const string MSG_DEPOSIT_CURRENT_INFO = "TRENUTNI DEPOZIT U KASI";
        private const string MSG_DEPOSIT_CORRECTION = "Korekcija depozita?";
        private const string MSG_DEPOSIT_CANCEL = "Odustali ste od korekcije";
        private const string MSG_DEPOSIT_IN_MISSING = "Deposit ulaz nije definisan!!!";
        private Hosts.Host host;
        private IFiscal fiscal;
        private Errors error;
        private IWin32Window owner;

        internal OnLineDepositUpdate(Hosts.Host host,
                                                        IFiscal fiscal,
                                                        IWin32Window owner)
        {
            this.host = host;
            this.fiscal = fiscal;
            this.owner = owner;
        }

        public Errors Validate()
        {
            decimal TotalSale = 0;
            error = host.GetTotalSaleOnSessionDay(out TotalSale);

            if (error != null)
            {
                return error;
            }

            // Only a total of exactly zero leads to a deposit-in correction; any other total,
            // including a negative one, goes to deposit out.
            if (TotalSale == 0)
            {
                Errors errorDepozitInSectorConfiguration = DepositInSectorConfiguration();

                if (errorDepozitInSectorConfiguration != null)
                {
                    return errorDepozitInSectorConfiguration;
                }

                return DepositInCorrection();
            }

            return Deposit(UI.Forms.DepositOnLineType.DepositOut);
        }

        private Errors DepositInCorrection()
        {
            return Deposit(UI.Forms.DepositOnLineType.DepositInCorrection);
        }

        private Errors Deposit(UI.Forms.DepositOnLineType depositOnLineType)
        {
            // A sector without EDepositOnEndSession gets an error before any form is shown.
            if (host.User.Point.Sector.EDepositOnEndSession == null)
            {
                return new Errors("IZLAZ GOTOVINE NIJE U FUNKCIJI!!!");
            }

            UI.Forms.Deposits deposit = new UI.Forms.Deposits(host, fiscal, host.User.Ptr);
            deposit.StartOnDemand(depositOnLineType);
            deposit.ShowDialog(owner);

            return new Errors(string.Empty);
        }

        private Errors DepositInSectorConfiguration()
        {
            ProfitApp.DepozitInHostConfiguration depozitInHostConfiguration = new ProfitApp.DepozitInHostConfiguration();
            ProfitApp.IStaticItemsSectorConfiguration profitDepozitInConfiguration = new ProfitApp.ProfitDepozitInConfiguration(depozitInHostConfiguration);

            host.StaticItemsSector(profitDepozitInConfiguration, ProfitApp.HostConfigurationType.DepozitIn, host.User.Point.Sector.Ptr);

            // A validated configuration makes correction refused; null lets Validate go on to the
            // correction form.
            if (depozitInHostConfiguration.Validated)
            {
                return new Errors("KOREKCIJA DEPOZITA NIJE DOZVOLJENA.");
            }

            return null;
        }
    }
}
