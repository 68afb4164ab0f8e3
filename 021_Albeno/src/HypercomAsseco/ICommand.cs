/*
 * Command contract: set named parameters, run Execute, then read ResponseValue, in that order.
 */
namespace Albeno.HypercomAsseco
{
    interface ICommand
    {
        void AddParameter(string name, object value);

        void Execute();

        object ResponseValue { get; }
    }
}
