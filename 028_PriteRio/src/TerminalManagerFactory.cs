/*
 * Wires up a TerminalManager from one Communicator over the shared serial object and a
 * SequenceGenerator over the caller's persister. It adds one AuthorizationCommand with the
 * configured timeout and the POS number read from the setup file. It initializes the manager,
 * which subscribes the command to replies, but leaves opening the port to the caller through
 * Connect.
 */
namespace PriteRio
{
    public class TerminalManagerFactory : ITerminalManagerFactory
    {
        public ITerminalManager Create(ITerminalConfiguration configuration, ISequencePersister sequencePersister)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Creating ITerminalManager instance from configuration {0}.", configuration);
            }
            Logger.Log.Debug("Creating required common components (IRequestFactory, ICommunicator and ISequence generator instances).");
            // Each call creates a new Communicator, which subscribes again to the shared serial
            // object's events.
            ICommunicator communicator = new Communicator(configuration);
            ISequenceGenerator sequenceGenerator = new SequenceGenerator(sequencePersister);

            Logger.Log.Debug("Creating ICommand instances for performing login, logout and authorization commands.");
            ICommand authorization = new AuthorizationCommand(communicator, configuration.AuthorizationTimeout);

            IReadPosConfiguration posConfiguration = new ReadPosConfiguration();
            ConfigFile configFile = new ConfigFile();
            configFile.ReadFile(posConfiguration);

            Logger.Log.Debug("Creating new ITerminalManager instance.");
            TerminalManager terminalManager = new TerminalManager(communicator, sequenceGenerator, authorization, posConfiguration);
            terminalManager.Initialize();
            
            return terminalManager;
        }
    }
}
