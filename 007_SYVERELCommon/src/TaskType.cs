/*
 * Lists task kinds with implicit values from 0; inserting an entry shifts every later value and so
 * changes any number already stored or sent.
 */
namespace SYVEREL.Common
{
    public enum TaskType
    {
        Log,
        ShrinkLog,
        Settings,
        Table,
        License,
        ArchiveInvoice,
        RepairInvoice,
        Restart,
        RestartComputer,
        DeleteSuccessfullyUploadedInvoices,
        DeleteLocalAuditInvoices,
        ShrinkDB,
        ClockSynchronization,
        Diagnostics,
        LogsFile,
        DeleteLogsFiles
    }
}
