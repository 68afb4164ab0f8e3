/*
 * Reads a deposit amount from sector configuration rows into a DepozitInHostConfiguration. Also
 * holds the column names that these sector configuration readers share.
 */
namespace Albeno.Pos.ProfitApp {
	using System.Data;
	using Albeno.Pos;
	using Albeno.Pos.SCO;

	internal class ProfitDepozitInConfiguration : IStaticItemsSectorConfiguration {
		private DepozitInHostConfiguration depozitInHostConfiguration;

		internal ProfitDepozitInConfiguration(DepozitInHostConfiguration depozitInHostConfiguration) {
			this.depozitInHostConfiguration = depozitInHostConfiguration;
		}

		public void Configure(DataTable dt) {
			if (dt != null) {
				foreach (DataRow dr in dt.Rows) {
					// Only rows with condition code 7251 and a positive value count, and each such
					// row overwrites the previous deposit. Zero or negative values leave the
					// stored values untouched.
					if (Converter.Convert2Int(dr[StaticItemsSectorConfigurationConstants.ConditionColumn]) == 7251) {
						decimal deposit = Converter.Convert2Decimal(dr[StaticItemsSectorConfigurationConstants.ValueColumn]);
						if (deposit > 0) {
							depozitInHostConfiguration.Depozit = deposit;
							depozitInHostConfiguration.Validated = true;
						}
					}
				}
			}			
		}
	}

	internal class DepozitInHostConfiguration {
		/// <summary>
		/// Starts unvalidated with a zero deposit, which is what callers see when no usable row is
		/// found.
		/// </summary>
		internal DepozitInHostConfiguration() {
			this.Depozit = 0.0m;
			this.Validated = false;
		}
		internal decimal Depozit { get; set; }
		internal bool Validated { get; set; }
	}

	/// <summary>
	/// Column names used by the sector configuration readers: one holds the condition code and the
	/// other the value.
	/// </summary>
	internal class StaticItemsSectorConfigurationConstants {
		internal static string ValueColumn = "ParametarKonfiguracija";
		internal static string ConditionColumn = "FK_StaticneStavke";
	}
}
