/*
 * Declares the same two print-log modes, Default as 0 and TidDistinct as 1, marked internal.
 */
namespace Albeno.Pos.UI.Forms
{
    internal enum PosTransactionPrintLogType
    { 
        Default = 0,
        TidDistinct = 1
    }
}
