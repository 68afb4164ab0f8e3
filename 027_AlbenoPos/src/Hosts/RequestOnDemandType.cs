namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// Ids IRequestOnDemand.RequestSingle sends to the replication agent. After a log-on refused
    /// with error 571 the till asks for request 8 (the list the agent copies, with the clerks), as
    /// Master's log-on does with RequestSingle(8).
    /// </summary>
    internal static class RequestOnDemandType
    {
        public const byte MLP_REQUEST_BAD_LOGIN = 8;
    }
}
