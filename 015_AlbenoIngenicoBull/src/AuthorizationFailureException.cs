namespace Albeno.IngenicoBull
{
    /// <summary>
    /// An authorization request brought no authorization response.
    /// </summary>
    public class AuthorizationFailureException : IngenicoBullException
    {
        public AuthorizationFailureException() { }
    }
}
