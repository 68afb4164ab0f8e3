/*
 * Forwards a status query to the shared scale manager and returns its reply unchanged. The
 * checking commands use it after a NotOk reply, and GetLastError calls it directly.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class GetStatusInformationCommand : IGetStatusInformationCommand
    {
        private readonly IScaleManager manager;

        public GetStatusInformationCommand(IScaleManager manager)
        {
            this.manager = manager;
        }

        #region IGetStatusInformationCommand Members

        public Response GetStatusInformation()
        {
            return manager.GetStatusInformation();
        }

        #endregion
    }
}
