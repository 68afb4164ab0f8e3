using System;

namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Encapsulates the logic for saving and reading system configuration data.
    /// </summary>
    public interface ISystemConfigurationManager
    {
        /// <summary>
        /// Gets 32-bit integer value for a specified name.
        /// </summary>
        /// <param name="name">Value name</param>
        /// <returns>Value or -1 if missing.</returns>
        int GetInt32(string name);

        /// <summary>
        /// Sets 32-bit integer value for a specified name.
        /// </summary>
        /// <param name="name">Value name</param>
        /// <param name="value">Value to set</param>
        void SetInt32(string name, int value);

        /// <summary>
        /// Gets 64-bit integer value for a specified name.
        /// </summary>
        /// <param name="name">Value name</param>
        /// <returns>Value or -1 if missing.</returns>
        long GetInt64(string name);

        /// <summary>
        /// Sets 64-bit integer value for a specified name.
        /// </summary>
        /// <param name="name">Value name</param>
        /// <param name="value">Value to set</param>
        void SetInt64(string name, long value);

        /// <summary>
        /// Gets string value for a specified name.
        /// </summary>
        /// <param name="name">Value name</param>
        /// <returns>Value or null if missing.</returns>
        string GetString(string name);

        /// <summary>
        /// Sets string value for a specified name.
        /// </summary>
        /// <param name="name">Value name</param>
        /// <param name="value">Value to set</param>
        void SetString(string name, string value);

        /// <summary>
        /// Gets date and time value for a specified name.
        /// </summary>
        /// <param name="name">Value name</param>
        /// <returns>Value or DateTime.MinValue if missing.</returns>
        DateTime GetDateTime(string name);

        /// <summary>
        /// Sets DateTime value for a specified name.
        /// </summary>
        /// <param name="name">Value name</param>
        /// <param name="value">Value to set</param>
        void SetDateTime(string name, DateTime value);

        /// <summary>
        /// Removes all values.
        /// </summary>
        void Clear();
        /// <summary>
        /// Sets string value for a specified name under the domain code given in type (the
        /// registry implementation keeps it under its own key).
        /// </summary>
        void SetValueCustom(string name, string value, int type);
        /// <summary>
        /// Deletes one named value. If the name is not there, a warning is logged and nothing is
        /// thrown.
        /// </summary>
        void RemoveTag(string nameTag);
    }

}
