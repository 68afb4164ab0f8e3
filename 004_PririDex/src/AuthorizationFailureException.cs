namespace PririDex
{
    /// <summary>
    /// A sale, void, confirm or copy ended without a response.
    /// </summary>
    public class AuthorizationFailureException : DratetiaException
    {
    }
}
