namespace Albeno.IngenicoBull
{
    /// <summary>
    /// ICommand interface describes common command infrastructure 
    /// supported by the class library.
    /// </summary>
    /// <remarks>
    /// ICommand implementations are responsible for establishing protocol 
    /// communication with the terminal. It encapsules low-level protocol
    /// communication infrastructure handling such as sending request
    /// and receiving responses with timeouts.
    /// </remarks>
    internal interface ICommand
    {
        /// <summary>
        /// Called after ICommand instance is created.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Adds command parameter.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        void AddParameter(string name, object value);

        /// <summary>
        /// Executes command. ResponseValue becomes avaiable.
        /// </summary>
        void Execute();

        /// <summary>
        /// Response status.
        /// </summary>
        CommandResponseStatusType ResponseStatus { get; }

        /// <summary>
        /// Response value.
        /// </summary>
        object ResponseValue { get; }

        /// <summary>
        /// Raised with text the terminal shows on its display; TerminalManager forwards only the
        /// authorization command's messages.
        /// </summary>
        event OnDisplayMessageHandler OnDisplayMessageHandler;
    }
}
