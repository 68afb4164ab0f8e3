/*
 * Fills a HostConfiguration with ProfitApp credentials taken from sector configuration rows, and
 * marks it validated when both credentials are present.
 */
namespace Albeno.Pos.ProfitApp {
	using System.Data;
	using Albeno.Pos;
	using Albeno.Pos.LoyaltyWeb;
	using Albeno.Pos.SCO;

	internal class ProfitAppSectorConfiguration : IStaticItemsSectorConfiguration {
		private HostConfiguration hostConfiguration;
		
		internal ProfitAppSectorConfiguration(HostConfiguration hostConfiguration) {
			this.hostConfiguration = hostConfiguration;
		}

		public void Configure(DataTable dt) {
			if (dt != null) {
				foreach(DataRow dr in dt.Rows) {
					// Rows are matched by condition code: 7909 supplies the user name and 7910 the
					// password. A later matching row overwrites an earlier one.
					if (Converter.Convert2Int(dr[StaticItemsSectorConfigurationConstants.ConditionColumn]) == 7909) {
						hostConfiguration.UserName = dr[StaticItemsSectorConfigurationConstants.ValueColumn].ToString();
					}
					if (Converter.Convert2Int(dr[StaticItemsSectorConfigurationConstants.ConditionColumn]) == 7910) {
						hostConfiguration.PassWord = dr[StaticItemsSectorConfigurationConstants.ValueColumn].ToString();

					}
				}

				// Validated is only ever set to true here; a null table or a missing credential
				// leaves it as it was.
				if (!string.IsNullOrEmpty(hostConfiguration.UserName) && !string.IsNullOrEmpty(hostConfiguration.PassWord)) {
					hostConfiguration.Validated = true;
				}
			}
		}
	}
}
