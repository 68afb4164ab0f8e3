/*
 * Holds the settings read by the HTTP builders and the authorization call: credentials for the
 * API-key request, the base URL, the timeout in milliseconds and a chain id. All values are fixed
 * in the constructor and exposed only through getters.
 */
using Albeno.StartLife.Configurations;

namespace Albeno.StartLife.Configurations
{
    public class LifeStartConfiguration : ILifeStartConfiguration
    {
        private readonly string _username;
        private readonly string _password;
        private readonly string _primaryURL;
        private readonly int _timeOutMillisec;
        private readonly short _chainId;

        /// <summary>
        /// Nothing is validated here, so a malformed PrimaryURL or timeout fails only when a
        /// request is built.
        /// </summary>
        public LifeStartConfiguration(string username, string password, string primaryURL, int timeOutMillisec, short chainId)
        {
            this._username = username;
            this._password = password;
            this._primaryURL = primaryURL;
            this._timeOutMillisec = timeOutMillisec;
            this._chainId = chainId;
        }

        public string UserName
        {
            get { return _username; }
        }
        public string Password
        {
            get { return _password; }
        }
        public string PrimaryURL
        {
            get { return _primaryURL; }
        }

        public int TimeOutMillisec
        {
            get { return _timeOutMillisec; }
        }
        public short ChainId
        {
            get { return _chainId; }
        }
    }
}
