namespace Albeno.IngenicoBull
{
    /// <summary>
    /// The terminal rejected a login or logout.
    /// </summary>
    public class LoginFailureException : IngenicoBullException
    {
        public LoginFailureException() { }
    }
}
