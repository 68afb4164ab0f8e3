/*
 * Request id source for when no id should be sent; it always returns empty.
 */
namespace Albeno.Pos.ProfitApp
{
    class RequestIdGeneratorNull: IRequestIdGenerator
    {
        public string RequestId
        {
            get { return string.Empty; }
        }
    }
}
