/*
 * Implements the start-life refunder by returning one fixed message, chosen at construction, for
 * every draft.
 */
namespace Albeno.Pos.StartLife
{
    internal class StartLifeInfo : IStartLifeAmountRefunder
    {
        private readonly string message;
        internal StartLifeInfo(string msg)
        {
            message = msg;
        }
        /// <summary>
        /// The draft is not read, so the result never varies between calls.
        /// </summary>
        public string OnRefundInfo(Draft draft)
        {
            return message;
        }
    }
}
