using System;

namespace PririDex.Configuration
{
    /// <summary>
    /// DratetiaConfig.xml could not be read; the cause is the inner exception.
    /// </summary>
    public class ConfigurationException : DratetiaException
    {
        public ConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
