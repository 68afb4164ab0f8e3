/*
 * Immutable holder of the card-status client's settings, set once through the constructor and read
 * back through the ISeniorConfiguration getters.
 */
namespace Albeno.SeniorCardAPI.Configurations
{
    public class SeniorConfiguration : ISeniorConfiguration
    {
        private readonly string _primaryUrl;
        private readonly int _timeOutMillisec;
        private readonly string _getBenefitCard;
        private readonly string _token;

        public SeniorConfiguration(string primaryUrl, int timeOutMillisec,
            string getBenefitCard, string token)
        {
            _primaryUrl = primaryUrl;
            _timeOutMillisec = timeOutMillisec;
            _getBenefitCard = getBenefitCard;
            _token = token;

            // Logs the settings at debug level when that level is enabled, and the token is left
            // out of the message. Nothing here checks the values, so a bad URL or timeout fails
            // only later, when the HTTP client is built.
            OnLogger.OnDebugLog(string.Format(@"SeniorConfiguration initialize. PrimaryUrl: {0}, TimeOutMillisec: {1}, GetBenefitCard: {2}",
                _primaryUrl,
                _timeOutMillisec,
                _getBenefitCard));
        }

        public string PrimaryUrl
        {
            get { return _primaryUrl; }
        }

        public int TimeOutMillisec
        {
            get { return _timeOutMillisec; }
        }

        public string GetBenefitCard
        {
            get { return _getBenefitCard; }
        }

        public string Token
        {
            get { return _token; }
        }
    }
}
