/*
 * Builds an AuthorisationResponse from an adapter once the terminal has filled it.
 */
namespace Albeno.HypercomAsseco
{
    internal interface IAuthorisationResponseManager
    {
        AuthorisationResponse Manage(ITransactionParametersAdapter adapter);
    }
}
