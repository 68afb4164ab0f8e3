/*
 * Builds a communicator from a configuration object. A serial port configuration yields a
 * SerialPortCommunicator bound to the given message builder. Any other configuration type is
 * logged and causes a CommunicatorCreationException.
 */
namespace Albeno.Commons.Communication
{
    public class CommunicatorFactory : ICommunicatorFactory
    {
        #region ICommunicatorFactory Members

        public ICommunicator Create(ICommunicatorConfiguration configuration, IBinaryMessageBuilder messageBuilder)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Creating ICommunicator instance for configuration = {0} and messageBuilder = {1}", configuration, messageBuilder);
            }

            if (configuration is ISerialPortConfiguration)
            {
                Logger.Log.Debug("Creating ICommunicator instance handling serial port communication.");
                return new SerialPortCommunicator(configuration as ISerialPortConfiguration, messageBuilder);
            }
 
            // A null configuration fails the type test and then throws a NullReferenceException
            // here from GetType. It does not reach the creation exception.
            Logger.Log.Error(string.Format("Cannot create ICommunicator instance  because {0} is unknown ICommunicatorConfiguration type.", configuration.GetType()));
            throw new CommunicatorCreationException(string.Format("Cannot create ICommunicator instance because {0} is unknown ICommunicatorConfiguration type.", configuration.GetType()));
        }

        #endregion
    }
}
