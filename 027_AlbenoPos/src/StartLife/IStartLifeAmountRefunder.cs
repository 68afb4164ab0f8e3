namespace Albeno.Pos.StartLife
{
    internal interface IStartLifeAmountRefunder
    {
        /// <summary>
        /// Produces refund information text for a draft through OnRefundInfo.
        /// </summary>
        string OnRefundInfo(Draft draft);
    }
}
