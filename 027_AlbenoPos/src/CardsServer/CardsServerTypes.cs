using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Albeno.Pos.CardsServer
{
    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    public delegate void ActivateCardCompletedEventHandler(object sender, ActivateCardCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    public delegate void CancelCompletedEventHandler(object sender, CancelCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    public delegate void ConfirmCompletedEventHandler(object sender, ConfirmCompletedEventArgs e);

    [Serializable]
    [GeneratedCode("System.Xml", "4.8.9037.0")]
    [XmlType(Namespace = "http://cards.example/albeno.pos.cards.server/")]
    public enum ErrorState
    {
        SystemMediaFailure,
        SystemDbIntegrityByHardOrSoftWareProblem,
        SystemCheckTableOrIndexSpecified,
        AllTaskProblemNoDatabaseDamage,
        CurrentTaskProblemNoDatabaseDamage,
        NonConfigurableDatabaseEngineLimitExceededProcessTerminated,
        DatabaseEngineSoftwareStatementCompleteExecConnectionMaintained,
        SqlStatementCausedSqlServerOutOfResources,
        GeneralErrorsCausedByUser,
        SyntaxErrorInTSqlCommand,
        SecurityRelatedErrorPermissionDenied,
        TransactionDeadLock,
        NoUseOfLockingResultedInconsistentData,
        GivenObjectOrEntityNotExist,
        InfoMessage,
        None
    }

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    public delegate void GetCardStatusActivateCompletedEventHandler(object sender, GetCardStatusActivateCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    public delegate void GetCompletedEventHandler(object sender, GetCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    public delegate void GetErrorDataSetCompletedEventHandler(object sender, GetErrorDataSetCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    public delegate void GetRestrictedItemsCompletedEventHandler(object sender, GetRestrictedItemsCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    public delegate void Insert2CompletedEventHandler(object sender, Insert2CompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    public delegate void InsertCompletedEventHandler(object sender, InsertCompletedEventArgs e);

    [Serializable]
    [GeneratedCode("System.Xml", "4.8.9037.0")]
    [XmlType(Namespace = "http://cards.example/albeno.pos.cards.server/")]
    public enum Poolers
    {
        Bigs,
        Paids,
        Receipts
    }

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    public delegate void ReserveCompletedEventHandler(object sender, ReserveCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    public delegate void ReserveInstalmentsCompletedEventHandler(object sender, ReserveInstalmentsCompletedEventArgs e);
}
