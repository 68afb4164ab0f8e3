using System;

namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Encapsulates the logic for initializing the default configuration.
    /// </summary>
    /// <remarks>Implementation depends on different concrete types of source and destination configuration storage types.</remarks>
    public interface IConfigurationInitializer
    {
        /// <summary>
        /// Initializes default configuration.
        /// </summary>
        /// <remarks>Can execute more than once when synchronous initialization needs to check what has already been initalized recently.</remarks>
        /// <exception cref="InvalidOperationException">Thrown when source is found to be empty.</exception>
        void Initialize();
    }
}
