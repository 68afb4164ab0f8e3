/*
 * Turns an AuthorisationType into the TransactionType string set on the adapter.
 */
namespace Albeno.HypercomAsseco
{
    internal interface IAuthorisationTypeConverter
    {
        string Convert(AuthorisationType authorisation);
    }
}
