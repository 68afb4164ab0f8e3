/*
 * Builds the StartLife host configuration from static items. Each call rereads every setting into
 * instance fields. If the URL, user name, password, service item id or chain id is missing, it
 * returns a configuration with Validated false. Otherwise it fills the user name, password, URL,
 * timeout and the item id as Args.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos;

namespace Albeno.Pos.ProfitApp
{
    internal class StartLifeConfigurations : IHostConfigurations
    {
        private const int _timeoutThousand = 1000;
        private const int _timeoutDefault = 30;

        private string url;
        private string userName;
        private string passWord;
        private int timeout;
        private string chainId;
        private int idArtikal;
        
        private StaticItemsCollection staticItems;

		internal StartLifeConfigurations(StaticItemsCollection staticItems)
        {
            this.staticItems = staticItems;
		}

        public HostConfiguration GetHostConfiguration()
        {
            // These fields are overwritten on every call, so they reflect the most recent read
            // rather than any earlier state.
            url = staticItems.GetString(StaticItemType.StartLifeUrl);
            userName = staticItems.GetString(StaticItemType.StartLifeUserName);
            passWord = staticItems.GetString(StaticItemType.StartLifePassword);
            timeout = staticItems.GetInteger(StaticItemType.StartLifeTimeout);
            idArtikal = staticItems.GetInteger(StaticItemType.StartLifeIdUsluga);
			chainId = staticItems.GetString(StaticItemType.StartLifeChainId);

			// An item id of 0 counts as missing, just like an empty string; the log replaces the
			// password with a fixed mask.
			if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(userName) ||
				string.IsNullOrEmpty(passWord) || idArtikal == 0 || string.IsNullOrEmpty(chainId)) {
                if (Logger.Log.IsInfoEnabled) {
                    Logger.Log.InfoFormat("Getting StartLifeConfigurations ==> HostConfiguration generated (config.Validated = false). parameter values " +
                        "url:{0}, userName:{1}, passWord:{2}, idArtikal:{3}, chainId:{4}", url, userName, "***", idArtikal, chainId);
                }
                HostConfiguration config = new HostConfiguration();
                config.Validated = false;
                return config;
            }

            // The timeout stays in seconds until the end. A value of 0 becomes 30, and both paths
            // are then multiplied by 1000, so 0 yields 30000 ms and 20 yields 20000 ms.
            if (timeout == 0)
            {
                if (Logger.Log.IsWarnEnabled)
                {
                    Logger.Log.Warn("Getting GetStartLifeReceiptModifier ==> parameter timeout is 0. set to " + _timeoutDefault);
                }
                timeout = _timeoutDefault;
            }

			HostConfiguration config0 = new HostConfiguration();
            config0.UserName = userName;
            config0.PassWord = passWord;
            config0.PrimaryUrl = url;
            config0.TimeOutMillisec = timeout * _timeoutThousand;
			// The service item id travels in Args as its decimal string, so 15 becomes "15".
			config0.Args = idArtikal.ToString();
			config0.Validated = true;

            return config0;
        }

        public HostConfigurationType GetHostConfigurationType
        {
            get { return HostConfigurationType.LifeStart; }
        }
    }
}
