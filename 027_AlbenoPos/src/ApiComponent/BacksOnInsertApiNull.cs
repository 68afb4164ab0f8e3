/*
 * No-op action used as a default: Execute does nothing and returns null, meaning no error.
 */
namespace Albeno.Pos.ApiComponent
{
    internal class BacksOnInsertApiNull : IBacksOnInsertApiErrors
    {
        public Errors Execute()
        {
            return null;
        }
    }
}
