/*
 * Holds a single path setting as a plain string property with no validation.
 */
namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// LocalPathStarterExeptionConfiguration
    /// </summary>
    class LocalPathStarterExeptionConfiguration : ILocalPathStarterExeption
    {
        string path;
        public string Path
        {
            get { return path; }
            set { path = value; }
        }
    }
}
