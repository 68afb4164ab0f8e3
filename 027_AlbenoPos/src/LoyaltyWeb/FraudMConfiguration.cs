/*
 * Holds the settable credentials, partner id and location code that an IFraudMConfiguration
 * consumer reads; it has no logic of its own.
 */
using log4net;
using log4net.Config;

using Albeno.Pos.Configuration;

namespace Albeno.Pos.LoyaltyWeb {
    internal class FraudMConfiguration : IFraudMConfiguration {
        #region member properties
        public string UserName {
            get; set;
        }

        public string PassWord {
            get; set;
        }

        public int PartnerId {
            get; set;
        }

        public int LocationCode {
            get; set;
        }
        #endregion
    }
}
