/*
 * Declares converting received bytes into a Response.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface IResponseDeserializer
    {
        Response Deserialize(byte[] bytes);
    }
}
