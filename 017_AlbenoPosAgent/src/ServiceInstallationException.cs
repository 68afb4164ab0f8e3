using System;

namespace Albeno.Pos.Agent
{
    /// <summary>
    /// Raised by ProjectInstaller when stopping, starting or removing an installed copy of the
    /// service fails, with the original exception as the inner one.
    /// </summary>
    public class ServiceInstallationException : Exception
    {
        public ServiceInstallationException(string message) : base(message) { }
        public ServiceInstallationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
