/*
 * Runs the end-of-session cash check for on-line fiscalization. It reads the register's cash and
 * deposit state and may send the cash on hand out through the fiscal device and the host. Once the
 * configured hour is reached, it offers to send the remaining deposit out. A setup stamp under
 * C_GET_DEPOSIT carries state between runs: SetTimeDepositOut writes it with the time 23:59:59,
 * and Validate then treats the deposit as zero. Host errors make Validate return false, except a
 * failure to record the final deposit out. Fiscal errors stop it only when flagged Reset.
 */
using System;
using System.Windows.Forms;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Izvrsava se pri zatvaranju smene u slucaju da tekuci promet u kasi nije ostvaren,
    /// odnosno da je pri zatvaranju smene 0.
    /// Ako je pri zatvaranju i dalje 0, ponisava se kao korekcija depozita novca u kasi
    /// </summary>
    internal class OnEndSessionOnLine : ICheckDepozitFiscalizationOnLine
    {
        private const string MSG_DEPOSIT_OUT_DIALOG = "DA LI ŽELITE DA URADITE DEPOZIT IZLAZ?";
        private const string MSG_DEPOSIT_OUT_MISSING = "Deposit izlaz nije definisan!!!";
        private Hosts.Host host;
        private IFiscal fiscal;
        private Errors error;
        private Hosts.IDepositOnEndSessionOnLineUtility depositOnEndUtil;

        /// <summary>
        /// One instance serves both fiscal calls in Validate. Its type is switched to
        /// InitialDepositFinalize only before the end-of-day deposit out and is not reset
        /// afterwards.
        /// </summary>
        private Deposit deposit = new Deposit();

        ///<summary>
        /// Trazena vrednost mora da postoji u profitu. Defaultni setup-ovi nisu
        /// vec HH mm. Umesto toga 23:59:59 1801-01-01
        ///</summary>
        private TimeSpan depositTimeCheck = TimeSpan.Parse("23:59:59");
        /// <summary>
        /// Set in the constructor from the FiscalizationDepozitOutHourAllowed setting; a negative
        /// setting removes the hour limit.
        /// </summary>
        private readonly int STATIC_ITEM_DEPOSIT_OUT_AFTERTIME = -1;

        internal OnEndSessionOnLine(Hosts.Host host,
                                                    IFiscal fiscal)
        {
            this.fiscal = fiscal;
            this.host = host;

            // Values above 23 are clamped so the hour test can still pass: a setting of 30 becomes
            // 23, so the offer appears from 23:00 on. Negative values are kept.
            int hourAllowed = host.StaticItems.GetInteger(Hosts.StaticItemType.FiscalizationDepozitOutHourAllowed);
            if (hourAllowed > 23)
            {
                hourAllowed = 23;
            }

            STATIC_ITEM_DEPOSIT_OUT_AFTERTIME = hourAllowed;
            depositOnEndUtil = new Hosts.DepositOnEndSessionOnLineUtilityFactory().Create(host);
        }

        private void SetTimeDepositOut(DateTime date)
        {
            // Only the date part of the argument survives, and the fixed 23:59:59 time is the mark
            // Validate later checks for.
            DateTime setDepositTime = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
            Setup.Set(PosConfigurationSetupFlags.C_GET_DEPOSIT,
                           setDepositTime);
            Logger.Log.Debug(
                    string.Format("{0},{1}",
                    "SendDeposit OUT [set e.deposit] = ",
                    setDepositTime
                    ));
        }

        public bool Validate(IWin32Window owner)
        {
            // When nothing is stored, the default has a midnight time, so the 23:59:59 mark is not
            // detected.
            DateTime dateTimeCheckDeposit = Setup.Get(PosConfigurationSetupFlags.C_GET_DEPOSIT, new DateTime(1900, 1, 1));
            DateTime currentD = DateTime.Now;
            TimeSpan currentT = currentD.TimeOfDay;
            bool depositDateCheck = false;
            bool resetDepositOut = false;
            bool checkResetDepositOut = dateTimeCheckDeposit.TimeOfDay == depositTimeCheck;//committed zbog slanja DepositOut || kasa u minusu
            Hosts.CheckStatusCash statusCash = new Hosts.CheckStatusCash();
            error = host.GetCashInRegister(statusCash);

            if (error != null)
            {
                UI.Forms.MessageAlert.Show(owner, error.Message);
                return false;
            }

            // Starts from the recorded deposit balance; the steps below may replace it with zero
            // or with the register balance.
            decimal Deposit = statusCash.StanjeDepozit;

            // A stamp that converts to the same value as now allows the end-of-day offer once the
            // hour limit passes. Any other stamp zeroes the deposit and flags the stamp to be
            // rewritten at the end.
            if (SCO.Converter.Convert2DatumShort(dateTimeCheckDeposit) == SCO.Converter.Convert2DatumShort(currentD))
            {
                // With a limit of 20, a check at 19:40 leaves the offer off and one at 20:05 turns
                // it on.
                if (STATIC_ITEM_DEPOSIT_OUT_AFTERTIME < 0 || currentT.Hours >= STATIC_ITEM_DEPOSIT_OUT_AFTERTIME)
                {
                    depositDateCheck = true;
                }
            }
            else
            {
                Deposit = 0;
                resetDepositOut = true;
            }

            // A 23:59:59 stamp is written only by SetTimeDepositOut, so the deposit counts as zero
            // here.
            if (checkResetDepositOut)
            {
                Deposit = 0;
            }
            //PO FORMULI IZ IZVESTAJA          
            decimal Cash = statusCash.Gotovina;
            int Id = 0;

            // The first deposit entry flagged Back supplies the Id for sending cash out; 0 means
            // none was found.
            foreach (Hosts.Deposit dep in host.User.Point.Sector.Deposits)
            {
                if (dep.Back)
                {
                    Id = dep.Id;
                    break;
                }
            }

            if (Cash > 0)
            {
                // DoWithDraw decides whether the withdrawal goes ahead. When it returns false,
                // nothing is sent and the deposit figure stays as computed above.
                if (this.depositOnEndUtil.DoWithDraw(owner, Cash))
                {
                    if (Id < 1)
                    {
                        UI.Forms.MessageAlert.Show(owner, MSG_DEPOSIT_OUT_MISSING);
                        return false;
                    }
                    //*********************************************************
                    error = fiscal.Deposit(this.deposit, -Cash);

                    // Fiscal errors without the Reset flag are ignored, and the host posting below
                    // still runs.
                    if (error != null && error.Reset)
                    {
                        UI.Forms.MessageAlert.Show(owner, error.Message);
                        return false;
                    }
                    //*********************************************************
                    error = this.depositOnEndUtil.EDepositOnEndSession(Cash);

                    if (error != null)
                    {
                        UI.Forms.MessageAlert.Show(owner, error.Message);
                        return false;
                    }
                }
            }
            else if (!checkResetDepositOut && !resetDepositOut)
            {
                // With no cash on hand, and neither a 23:59:59 stamp nor a non-matching stamp, the
                // register balance becomes the amount offered for deposit out.
                Deposit = statusCash.StanjeKase;
            }

            //POKRECE SE U SLUCAJU ISTOG DATUMA NA KASI
            if (depositDateCheck)
            {
                if (Deposit > 0)
                {
                    // The amount is shown with two decimals in the local format, and the deposit
                    // out runs only on confirmation.
                    if (UI.Forms.Permit.Show(owner, MSG_DEPOSIT_OUT_DIALOG, Deposit.ToString("N2", Formats.Digits.LocalFull)))
                    {
                        this.deposit.SetDeposit(OnLineDepositType.InitialDepositFinalize);
                        error = fiscal.Deposit(this.deposit, -Deposit);

                        if (error != null && error.Reset)
                        {
                            UI.Forms.MessageAlert.Show(owner, error.Message);
                            return false;
                        }

                        // A host failure here is only shown; the stamp is still written and
                        // Validate still returns true.
                        error = this.host.SetDeposit(Id, -Deposit, host.User.Ptr);

                        if (null != error)
                        {
                            UI.Forms.MessageAlert.Show(owner, error.Message);
                        }

                        // Writing the current date at 23:59:59 makes later checks treat the
                        // deposit as zero.
                        SetTimeDepositOut(currentD);
                    }
                }
                else if (Deposit == 0 &&
                            UI.Forms.Permit.Show(owner, 
                                                "UKOLIKO STE POSLEDNJA SMENA DANA POTVRDITE KRAJ DANA!!!",
                                                "IZNOS DEPOZITA JE NULA!")
                            )
                {
                    //AKO JE IZNOS DEPOZITA SVEDEN NA NULU /NPR. VISE SMENA U TOKU/
                    //IZLAZ SE POKRECE TEK KADA SE POTVRDI IZLAZ ILI PROMENOM DATUMA
                    SetTimeDepositOut(currentD);
                }
            }

            if (resetDepositOut)//REALNO ZATVARANJE - RESET "FIKTIVNOG IZLAZA"
            {
                // Rewrites the stored stamp's own date with 23:59:59, so later runs see the mark
                // without the date moving to today.
                SetTimeDepositOut(dateTimeCheckDeposit);
            }
            //**********************************************************************************          
            return true;
        }
    }
}
