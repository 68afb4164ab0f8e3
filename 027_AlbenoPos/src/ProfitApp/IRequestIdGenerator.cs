namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Supplies a request id string through a single read-only property.
    /// </summary>
    internal interface IRequestIdGenerator
    { 
        string RequestId { get; }
    }
}
