/*
 * Command contract: named parameters of any type, Execute, then a status and an untyped value.
 */
namespace PriteRio
{
    internal interface ICommand
    {
        void Initialize();

        void AddParameter(string name, object value);

        void Execute();

        CommandResponseStatusType ResponseStatus { get; }

        object ResponseValue { get; }
    }
}
