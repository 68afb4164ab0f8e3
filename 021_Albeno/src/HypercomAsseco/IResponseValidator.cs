namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Checks a ResponseType; ResponseValidator throws for every value except Success.
    /// </summary>
    internal interface IResponseValidator
    {
        void Validate(ResponseType response);
    }
}
