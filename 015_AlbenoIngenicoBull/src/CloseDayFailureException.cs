namespace Albeno.IngenicoBull
{
    /// <summary>
    /// Closing the day brought no administrative response.
    /// </summary>
    public class CloseDayFailureException : IngenicoBullException
    {
        public CloseDayFailureException() { }
    }
}
