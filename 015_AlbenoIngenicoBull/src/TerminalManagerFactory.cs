/*
 * Builds a TerminalManager whose commands all share one communicator and one request factory, with
 * a single sequence generator handed to the manager. The login command is wrapped in a repeating
 * command using configuration.LoginRepeat. Login, logout and close-day receive
 * configuration.AuthorizationTimeout, while the authorization command gets the whole
 * configuration. The manager is initialized before it is returned but not connected, so callers
 * still call Connect.
 */
namespace Albeno.IngenicoBull
{
    /// <summary>
    /// ITerminalManagerFactory interface implementation.
    /// </summary>
    public class TerminalManagerFactory : ITerminalManagerFactory
    {
        /// <summary>
        /// Creates new ITerminalManager instance.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="sequencePersister"></param>
        /// <returns></returns>
        public ITerminalManager Create(ITerminalConfiguration configuration, 
                                       ISequencePersister sequencePersister)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Creating ITerminalManager instance from configuration {0}.",
                                      configuration);

            // create commands
            Logger.Log.Debug("Creating required common components " +
                             "(IRequestFactory, ICommunicator and ISequence generator instances).");
            IRequestFactory requestFactory = new RequestFactory();
            ICommunicator communicator = new Communicator(configuration);
            // The generator is given the caller's persister, whose Load and Save hold the sequence
            // value outside this manager.
            ISequenceGenerator sequenceGenerator = new SequenceGenerator(sequencePersister);

            Logger.Log.Debug("Creating ICommand instances for performing " +
                             "login, logout and authorization commands.");
            ICommand loginCmd = new LoginCommand(requestFactory,
                                                 new HashCalculator(),
                                                 communicator,
                                                 configuration.AuthorizationTimeout);
            // Stored as ILoginCommand because the manager sets Times on it. The manager's
            // LoginRepeat setter later overwrites the count passed here.
            ILoginCommand login = new RepeatingCommand(loginCmd, configuration.LoginRepeat);

            ICommand logout = new LogoutCommand(requestFactory,
                                                communicator,
                                                configuration.AuthorizationTimeout);

            ICommand closeDay = new CloseDayCommand(requestFactory,
                                                    communicator,
                                                    configuration.AuthorizationTimeout);

            ICommand authorization = new AuthorizationCommand(requestFactory,
                                                              communicator,
                                                              configuration);

            Logger.Log.Debug("Creating new ITerminalManager instance.");
            TerminalManager terminalManager = new TerminalManager(communicator,
                                                                  sequenceGenerator,
                                                                  login,
                                                                  logout,
                                                                  closeDay,
                                                                  authorization);
            // Runs each command's Initialize once, before the manager is handed to the caller.
            terminalManager.Initialize();

            return terminalManager;
        }
    }
}
