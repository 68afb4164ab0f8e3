namespace Albeno.IngenicoBull
{
    /// <summary>
    /// Implements Initialize method and is required to be juggled by
    /// Inversion of Control framework.
    /// </summary>
    internal interface IInitializable
    {
        /// <summary>
        /// Perform any initialization.
        /// </summary>
        void Initialize();
    }
}
