/*
 * Declares kinds of draft request JSON, document configuration codes with explicit numbers, and
 * contracts for running a generator against a window owner and for getting a BacksDocumentManager.
 */
using System.Windows.Forms;
using Albeno.Pos.Devices;
using System.Data.SqlClient;
using System.Data.Sql;

namespace Albeno.Pos
{
    internal enum DraftApiRequestJsonType
    {
        Null,
        StartLife
    }

    internal enum DocumentConfigurationViaStaticItemsType
    {
        ExportDocumentItems2Doc = 6068,
        BacksDocumentBo = 7796,
        BacksDocumentBill = 9372
    }

    internal interface IBacksGenerator
    {
        void Execute(IWin32Window owner);
    }

    internal interface IBacksManager
    {
        BacksDocumentManager Get();
    }
}
