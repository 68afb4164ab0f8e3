/*
 * Assembles a TerminalManager around a single Communicator shared by all four commands. Each
 * command is built with its own RequestFactory and the configured authorization timeout, and the
 * manager is initialized before it is returned.
 */
using Dratetia.ePay;

namespace PririDex
{
    public class TerminalManagerFactory : ITerminalManagerFactory
    {
        public ITerminalManager Create(ITerminalConfiguration configuration)
        {
            var icm = new DratetiaConfigurationManager();
            // The communicator settings come from DratetiaConfigurationManager, not from the
            // configuration argument, which supplies only the timeout.
            var configuration2 = icm.Generate();
            // The manager uses this one communicator for connection and state checks, and every
            // command sends through it as well.
            var communicator = new Communicator(configuration2);

            // The reprint slot receives a second ConfirmationCommand. The variable named factory
            // holds the manager, and the cast below works because TerminalManager implements
            // IInitializable.
            ITerminalManager factory = new TerminalManager(
                communicator,
                new AuthorizationCommand(
                    new RequestFactory(),
                    communicator,
                    configuration.AuthorizationTimeout),
                new ConfirmationCommand(
                    new RequestFactory(), communicator, configuration.AuthorizationTimeout),
                new ConfirmationCommand(
                    new RequestFactory(), communicator, configuration.AuthorizationTimeout),
                new CloseDayCommand(new RequestFactory(), communicator, configuration.AuthorizationTimeout));
            ((IInitializable)factory).Initialize();
            return factory;
        }
    }
}
