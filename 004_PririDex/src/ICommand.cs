/*
 * Parameterised terminal command: add named parameters, execute, then read status and an untyped
 * result.
 */
namespace PririDex
{
    public interface ICommand
    {
        void Initialize();

        CommandResponseStatusType ResponseStatus { get; }

        object ResponseValue { get; }

        void AddParameter(string name, object value);

        void Execute();
    }
}
