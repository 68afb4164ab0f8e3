/*
 * Holds the two archive options, transactions and close-day, with their on-screen captions, and
 * shows them in a modal PosTransactionArchiveChoise dialog.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    class PosTransactionArchive
    {
        #region Fields (1)

        readonly Dictionary<PosTransactionArchiveChoiseType, string> listOfChoise;
        #endregion Fields

        #region Constructors (1)

        internal PosTransactionArchive()
        {
            listOfChoise = new Dictionary<PosTransactionArchiveChoiseType, string>();
            listOfChoise.Add(PosTransactionArchiveChoiseType.PosTransaction, "REALIZOVANE POS TRANSAKCIJE");
            listOfChoise.Add(PosTransactionArchiveChoiseType.CloseDay, "ZAKLJUČAK PROMETA");
        }
        #endregion Constructors

        #region Public methods

        internal void Choice(Host host, IWin32Window owner, IFiscal fiscal)
        {
            // The dialog gets header Ptr 959 and the fiscal device, and the using block disposes
            // it once ShowDialog returns.
            using (var form = new PosTransactionArchiveChoise(host, listOfChoise, 959, fiscal))
            {
                form.ShowDialog(owner);
            }
        }
        #endregion Public methods
    }
}
