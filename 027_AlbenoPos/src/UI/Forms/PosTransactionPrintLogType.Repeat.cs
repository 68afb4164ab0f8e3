/*
 * Two print-log modes, Default (0) and TidDistinct (1); with no modifier the enum is internal.
 */
namespace Albeno.Pos.UI.Forms
{
    enum PosTransactionPrintLogType
    {
        Default = 0,
        TidDistinct = 1
    }
}
