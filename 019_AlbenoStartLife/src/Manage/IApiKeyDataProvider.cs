/*
 * Stores and retrieves an API key string through a pair of Read and Write calls.
 */
namespace Albeno.StartLife.Manage
{
    public interface IApiKeyDataProvider
    {
        string Read();

        void Write(string buffer);
    }
}
