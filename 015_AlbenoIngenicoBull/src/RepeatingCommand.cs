/*
 * Wraps another command and retries its Execute up to Times attempts, stopping at the first
 * attempt that does not throw. Initialize, AddParameter, ResponseStatus and ResponseValue all pass
 * straight through to the wrapped command, so its parameters and results persist across attempts.
 */
namespace Albeno.IngenicoBull
{
    internal class RepeatingCommand : ILoginCommand, ICommand, IRepeatingCommand
    {
        private readonly ICommand command;
        private int times;

        public RepeatingCommand(ICommand repeated, int times)
        {
            command = repeated;
            this.times = times;
        }
        #region Command Members
        public void Initialize()
        {
            command.Initialize();
        }

        public event OnDisplayMessageHandler OnDisplayMessageHandler;
        public void AddParameter(string name, object value)
        {
            command.AddParameter(name, value);
        }

        public void Execute()
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Executing RepeatingCommand command. Repating command {0} {1} times.", command,
                                       times);
            }

            // With times at 0 or below the loop never runs, and the method throws at once.
            for (int i = 0; i < times; ++i)
            {
                try
                {
                    Logger.Log.Debug("Repeating command.");
                    command.Execute();
                    Logger.Log.Debug("RepeatingCommand command has been executed successfully.");
                    return;
                }
                catch (IngenicoBullException e)
                {
                    Logger.Log.Warn("IngenicoBullException has been caught while attempting to execute RepeatingCommand command.", e);
                    continue;
                }
            }

            if (Logger.Log.IsErrorEnabled)
            {
                Logger.Log.ErrorFormat("RepeatingCommand has repeated the command execution {0} times without success. Throwing an exception.",
                                       times);
            }

            // The caught exceptions are logged but are not attached as the inner exception.
            throw new IngenicoBullException(
                string.Format("RepeatingCommand has repeated the command execution {0} times without success.", times));
        }

        public CommandResponseStatusType ResponseStatus
        {
            get { return command.ResponseStatus; }
        }

        public object ResponseValue
        {
            get { return command.ResponseValue; }
        }

        /// <summary>
        /// Can be changed between executions. It takes effect on the next Execute.
        /// </summary>
        public int Times
        {
            get { return times; }
            set { times = value; }
        }
        #endregion
    }
}
