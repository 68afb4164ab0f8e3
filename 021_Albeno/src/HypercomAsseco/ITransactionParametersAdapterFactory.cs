/*
 * Creates a fresh, default-filled adapter for each terminal request.
 */
namespace Albeno.HypercomAsseco
{
    internal interface ITransactionParametersAdapterFactory
    {
        ITransactionParametersAdapter Create();
    }
}
