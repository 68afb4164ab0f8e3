namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Maps the communicator's integer status to a ResponseType for IResponseValidator.
    /// </summary>
    internal interface IResponseTypeConverter
    {
        ResponseType Convert(int response);
    }
}
