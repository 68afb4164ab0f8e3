/*
 * Decides whether work may start by running the forced withdrawal first and then checking, and if
 * needed performing, the initial cash deposit. Also holds the end-of-session check that always
 * passes, which OnEndSessionFactory returns when on-line fiscalization is off.
 */
using System.Windows.Forms;

namespace Albeno.Pos.Devices
{
    class InitializeDepozitInFactory
    {
        internal static bool Allow(Hosts.Host host,
                                                    IFiscal fiscal,
                                                    IWin32Window owner)
        {
            IOnLineDepositStatus onLineDepositStatus = OnLineDepositStatusFactory.Create(host, fiscal.OnLineFiscalization);
            IOnLineDepositWithDraw onLineDepositWithDraw = OnLineDepositWithDrawFactory.Create(fiscal, host);
            // An error from the forced withdrawal is shown and blocks the start before the deposit
            // status is checked.
            Errors r = onLineDepositWithDraw.DepositWithDrawForced();

            if (r != null)
            {
                UI.Forms.MessageAlert.Show(owner, r.Message);
                return false;
            }

            if (!onLineDepositStatus.DepositInOK())
            {
                // When no deposit is in place, the initializing handler runs its prompt and its
                // own answer is discarded. The final result comes from a freshly built status
                // object.
                onLineDepositStatus = OnLineDepositInitializeFactory.Create(host, fiscal, owner);
                onLineDepositStatus.DepositInOK();
                onLineDepositStatus = OnLineDepositStatusFactory.Create(host, fiscal.OnLineFiscalization);

                return onLineDepositStatus.DepositInOK();
            }

            return true;
        }
    }


    class InitializeBillCheckDepozitInNone : ICheckDepozitFiscalizationOnLine
    {
        public bool Validate(IWin32Window owner)
        {
            return true;
        }
    }
}
