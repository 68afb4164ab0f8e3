/*
 * Casts the terminal's integer result to ResponseType with no range check.
 */
namespace Albeno.HypercomAsseco
{
    internal class ResponseTypeConverter : IResponseTypeConverter
    {
        public ResponseType Convert(int response)
        {
            return (ResponseType)response;
        }
    }
}
