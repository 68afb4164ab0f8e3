/*
 * Holds the internal cards settings, each a plain property over its field: a server URL, a
 * validity period in minutes and an alternate-track flag. The reader may derive the URL from a
 * hostname entry.
 */
namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// InternalCardsConfiguration
    /// </summary>
    class InternalCardsConfiguration : IInternalCardsConfiguration
    {
        string serverUrl;
        int validMinutes;
        bool useAlterTrack;

        public string ServerUrl
        {
            get { return serverUrl; }
            set { serverUrl = value; }
        }

        public int ValidMinutes
        {
            get { return validMinutes; }
            set { validMinutes = value; }
        }

        public bool UseAlterTrack
        {
            get { return useAlterTrack; }
            set { useAlterTrack = value; }
        }
    }
}
