namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Sends an adapter to the terminal and returns a status code for IResponseTypeConverter.
    /// </summary>
    internal interface ICommunicator
    {
        int Send(ITransactionParametersAdapter adapter);
    }
}
