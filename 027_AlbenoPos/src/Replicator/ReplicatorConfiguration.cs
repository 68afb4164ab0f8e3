/*
 * Immutable replicator connection settings, set once in the constructor. Construction logs every
 * value but shows the authorization key as "***" when it is present.
 */
using Albeno.Pos.SCO;

namespace Albeno.Pos.Replicator
{
    public class ReplicatorConfiguration : IReplicatorConfiguration
    {
        /// <summary>
        /// Base address; the request URL is this value plus a slash and InsertMethod.
        /// </summary>
        private readonly string _primaryUrl;
        /// <summary>
        /// Used as the HttpClient timeout in milliseconds.
        /// </summary>
        private readonly int _timeOutMillisec;
        private readonly string _insertMethod;
        private readonly string _authorizationKey;

        public ReplicatorConfiguration(string primaryUrl, int timeOutMillisec, string insertMethod, string authorizationKey)
        {
            _primaryUrl = primaryUrl;
            _timeOutMillisec = timeOutMillisec;
            _insertMethod = insertMethod;
            _authorizationKey = authorizationKey;

            OnLogger.OnDebugLog(string.Format("ReplicatorConfiguration initialize. PrimaryUrl: {0}, TimeOutMillisec: {1}, InsertMethod: {2}, AuthorizationKey: {3}",
                _primaryUrl, _timeOutMillisec, _insertMethod, string.IsNullOrEmpty(_authorizationKey) ? string.Empty : "***"));
        }

        public string PrimaryUrl
        {
            get { return _primaryUrl; }
        }
        public int TimeOutMillisec
        {
            get { return _timeOutMillisec; }
        }
        public string InsertMethod
        {
            get { return _insertMethod; }
        }
        public string AuthorizationKey
        {
            get { return _authorizationKey; }
        }
        /// <summary>
        /// True only when URL, insert method and key are all non-empty; the timeout is not checked,
        /// so zero still counts as configured.
        /// </summary>
        public bool HasConfiguration
        {
            get { return !string.IsNullOrEmpty(_primaryUrl) && !string.IsNullOrEmpty(_insertMethod) && !string.IsNullOrEmpty(_authorizationKey); }
        }
    }
}
