namespace PririDex
{
    /// <summary>
    /// The daily closing ended without a response.
    /// </summary>
    public class CloseDayFailureException : DratetiaException
    {
    }
}
