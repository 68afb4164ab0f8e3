/*
 * Builds the ProfitApp web-service host configuration from static items and the sector, and
 * returns an unfilled HostConfiguration as soon as any requirement is missing. The checks run in
 * order: the model number, then user name, password and URL, then the sector's ProfitApp payment
 * settings. Only when all of them pass is Validated set on the result. Credentials come from the
 * sector-level configuration passed in, and only when that configuration is marked Validated.
 */
namespace Albeno.Pos.ProfitApp {
	using Albeno.Pos.Hosts;
	using Albeno.Pos;
	using Albeno.Pos.LoyaltyWeb;
	using Albeno.Pos.SCO;

	internal class ProfitAppConfigurations : IHostConfigurations {
		private const int _timeoutDefault = 30000;
		private const int _timeoutThousand = 1000;
		
		private readonly StaticItemsCollection items;
		private readonly Sector sector;
		private HostConfiguration hcSector;
		
		internal ProfitAppConfigurations(StaticItemsCollection items, Sector sector, HostConfiguration hcSector) {
			this.items = items;
			this.sector = sector;
			this.hcSector = hcSector;
		}

		public HostConfiguration GetHostConfiguration() {
			string userName = string.Empty;
			string passWord = string.Empty;

			// Unvalidated sector credentials leave both strings empty, which the empty check
			// further down turns into an unfilled configuration.
			if (this.hcSector.Validated) {
				userName = this.hcSector.UserName;
				passWord = this.hcSector.PassWord;
			}

			string url = items.GetString(StaticItemType.ProfitAppUrl);
			int timeout = items.GetInteger(StaticItemType.ProfitAppTimeout);
			int model = items.GetInteger(StaticItemType.ProfitAppModel);

			// Model 0 switches ProfitApp off, so nothing else is checked and only this note is
			// logged.
			if (model == 0) {
				if (Logger.Log.IsInfoEnabled) {
					Logger.Log.InfoFormat("HostConfigurationCollection/ProfitAppConfiguration not defined; ProfitAppModel = 0");
				}
				return new HostConfiguration();
			}

			if (Logger.Log.IsInfoEnabled) {
				Logger.Log.InfoFormat("HostConfigurationCollection/ProfitAppConfiguration is defined; ProfitAppModel = {0}, user = {1}, pass = {2}, url = {3}", model, userName, "***", url);
			}

			if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(passWord) || string.IsNullOrEmpty(url)) {
				if (Logger.Log.IsInfoEnabled) {
					Logger.Log.InfoFormat("HostConfigurationCollection/ProfitAppConfiguration service parameters not defined");
				}
				return new HostConfiguration();
			}

			if (sector.ProfitAppBacks == null || sector.ProfitApp == null) {
				if (Logger.Log.IsInfoEnabled) {
					Logger.Log.InfoFormat("HostConfigurationCollection/ProfitAppConfiguration ProfitAppBacks or ProfitApp payment parameters not defined");
				}
				return new HostConfiguration();
			}

			// The stored timeout is in seconds, so 45 becomes 45000 ms. A value of 0 falls back to
			// the default, which is already in milliseconds (30000) and is not multiplied.
			if (timeout == 0) {
				timeout = ProfitAppConfigurations._timeoutDefault;
			}
			else {
				timeout *= ProfitAppConfigurations._timeoutThousand;
			}

			HostConfiguration host = new HostConfiguration();
			// The host keeps the converted user name and password produced by
			// WebConfiguratorSuperCard, not the raw sector values.
			IWebConfigurator webConfiguratorSuperCard = new WebConfiguratorSuperCard(userName, passWord, true);
			host.UserName = webConfiguratorSuperCard.UserNameConverted;
			host.PassWord = webConfiguratorSuperCard.PasswordConverted;
			host.PrimaryUrl = url;
			host.TimeOutMillisec = timeout;
			host.Validated = true;

			if (Logger.Log.IsInfoEnabled) {
				Logger.Log.InfoFormat("HostConfigurationCollection/ProfitAppConfiguration configuration OK; userName: " + host.UserName + ", url: " + host.PrimaryUrl + ", timeout: " + host.TimeOutMillisec);
			}
					
			return host;
		}

		public HostConfigurationType GetHostConfigurationType {
			get { return HostConfigurationType.ProfitApp; }
		}
	}
}
