namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Options that starts other exeption.
    /// </summary>
    public interface ILocalPathStarterExeption
    {
        /// <summary>
        /// Gets or sets application path.
        /// </summary>
        string Path { get; set; }
    }
}
