/*
 * Makes sure an initial cash deposit is registered before work begins under on-line fiscalization.
 * The constructor reads the sector's deposit-in configuration through the host and derives the
 * default amount. DepositInOK prompts the operator (Ok, a special button or Cancel) only when that
 * configuration is not validated; otherwise it goes straight to the Ok path. The Ok path sends the
 * amount to the fiscal device, then records it on the host against the first deposit entry not
 * flagged Back.
 */
using System;
using System.Windows.Forms;

namespace Albeno.Pos.Devices
{
    internal class OnLineDepositIn : IOnLineDepositStatus
    {
        private const string MSG_DEPOSIT_IN_INFO = "NISTE UNELI OBAVEZNI DEPOZIT PRE POČETKA RADA";
        private const string MSG_DEPOSIT_AMOUNT = "IZNOS DEPOZITA : ";
        private const string MSG_DEPOSIT_IN_MISSING = "deposit ulaz nije definisan";
        private decimal DefaultDepositOnLine;
        private Hosts.Host host;
        private IFiscal fiscal;
        private IWin32Window owner;
        private Errors error;
        private readonly ProfitApp.DepozitInHostConfiguration depozitInHostConfiguration;

        internal OnLineDepositIn(Hosts.Host host,
                                                    IFiscal fiscal,
                                                    IWin32Window owner)
        {
            this.host = host;
            this.fiscal = fiscal;
            this.owner = owner;
            this.depozitInHostConfiguration = new ProfitApp.DepozitInHostConfiguration();
            ProfitApp.IStaticItemsSectorConfiguration profitDepozitInConfiguration = new ProfitApp.ProfitDepozitInConfiguration(depozitInHostConfiguration);
            // Fills depozitInHostConfiguration, whose Validated flag and Depozit amount steer the
            // rest of this class.
            host.StaticItemsSector(profitDepozitInConfiguration, ProfitApp.HostConfigurationType.DepozitIn, host.User.Point.Sector.Ptr);

            if (!depozitInHostConfiguration.Validated)
            {
                // The integer setting is divided by 100m, which keeps fractions: 12345 becomes
                // 123.45, and a negative setting becomes 0.
                DefaultDepositOnLine = host.StaticItems.GetInteger(Hosts.StaticItemType.DefaultDepositAmountFiscalization);

                if (DefaultDepositOnLine < 0)
                {
                    DefaultDepositOnLine = 0;
                }

                if (DefaultDepositOnLine > 0)
                {
                    DefaultDepositOnLine = (int)DefaultDepositOnLine / 100m;
                }
            }
            else
            {
                // A validated configuration supplies its Depozit value as is, without the
                // division.
                DefaultDepositOnLine = this.depozitInHostConfiguration.Depozit;
            }
        }

        public bool DepositInOK()
        {
            UI.Forms.ThreeStateResultType tSResult = UI.Forms.ThreeStateResultType.Ok;

            // A validated configuration skips the prompt, so tSResult stays Ok and the deposit is
            // sent without asking.
            if (!this.depozitInHostConfiguration.Validated)
            {
                UI.Forms.Permit permit = new UI.Forms.Permit(MSG_DEPOSIT_IN_INFO + Environment.NewLine + MSG_DEPOSIT_AMOUNT + string.Format("{0} {1}", DefaultDepositOnLine, host.User.Point.Sector.Unit.CurrencyDisplayShortName),
                                                                        string.Empty,
                                                                        true);
                permit.EnableSpecial(891);
                // The custom button is mapped to the Cancel result, which makes DepositInOK return
                // false.
                permit.CustomButtonText(632, (int)UI.Forms.ThreeStateResultType.Cancel);
                permit.StartPosition = FormStartPosition.CenterScreen;
                permit.ShowDialog(owner);

                tSResult = permit.Result;
            }

            //INITIAL DEPOSIT****************************************************
            if (tSResult == UI.Forms.ThreeStateResultType.Cancel)
            {
                return false;
            }

            // The special choice opens the deposits form for a manual deposit in. Its outcome is
            // not checked, and the method then returns true.
            if (tSResult == UI.Forms.ThreeStateResultType.Special)
            {
                UI.Forms.Deposits deposit = new UI.Forms.Deposits(host, fiscal, host.User.Ptr);
                deposit.StartOnDemand(UI.Forms.DepositOnLineType.DepositIn);
                deposit.ShowDialog(owner);
            }

            if (tSResult == UI.Forms.ThreeStateResultType.Ok)
            {

                int Id = 0;

                // Without an entry not flagged Back, the deposit is refused before anything is
                // sent.
                foreach (Hosts.Deposit dep in host.User.Point.Sector.Deposits)
                {
                    if (dep.Back == false)
                    {
                        Id = dep.Id;
                        break;
                    }
                }

                if (Id < 1)
                {
                    UI.Forms.MessageAlert.Show(owner, MSG_DEPOSIT_IN_MISSING);
                    return false;
                }

                Deposit deposit = new Deposit(OnLineDepositType.InitialDepositTrue);
                // The fiscal device is called first, so its failure stops before the host records
                // anything. A host failure after a successful fiscal call is shown and returns
                // false.
                error = this.fiscal.Deposit(deposit, DefaultDepositOnLine);

                if (null != error)
                {
                    UI.Forms.MessageAlert.Show(owner, error.Message);
                    return false;
                }

                error = this.host.SetDeposit(Id, DefaultDepositOnLine, this.host.User.Ptr);

                if (null != error)
                {
                    UI.Forms.MessageAlert.Show(owner, error.Message);
                    return false;
                }
            }

            return true;
        }
    }
}
