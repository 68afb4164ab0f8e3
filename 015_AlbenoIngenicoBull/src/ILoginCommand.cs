namespace Albeno.IngenicoBull
{
    /// <summary>
    /// The login command as TerminalManager holds it: a command that is repeated Times times.
    /// </summary>
    internal interface ILoginCommand : ICommand, IRepeatingCommand
    {
    }
}
