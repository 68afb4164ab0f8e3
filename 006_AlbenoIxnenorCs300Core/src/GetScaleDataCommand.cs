/*
 * Innermost scale data step: one request through the shared scale manager, with no checksum
 * handling or retry, returning the deserialized reply.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class GetScaleDataCommand : IGetScaleDataCommand
    {
        private readonly IScaleManager manager;

        public GetScaleDataCommand(IScaleManager manager)
        {
            this.manager = manager;
        }

        #region IGetScaleDataCommand Members

        public Response GetScaleData()
        {
            return manager.GetScaleData();
        }

        #endregion
    }
}
