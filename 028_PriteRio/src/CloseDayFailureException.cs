namespace PriteRio
{
    /// <summary>
    /// The day close failed without a reply from the terminal.
    /// </summary>
    public class CloseDayFailureException : BankSoftException
    {
    }
}
