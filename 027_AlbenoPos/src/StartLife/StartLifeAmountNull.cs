/*
 * Refunder for when no refund applies: it returns an empty message and leaves the draft unchanged.
 */
using Albeno.Pos.Formats;

namespace Albeno.Pos.StartLife
{
    class StartLifeAmountNull : IStartLifeAmountRefunder
    {
        public string OnRefundInfo(Draft draft)
        {
            return string.Empty;
        }
    }
}
