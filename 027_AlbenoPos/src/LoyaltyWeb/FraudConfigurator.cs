/*
 * Builds the fraud-service connection settings from the host's static items and sector, and checks
 * them before use. OnInitFraudManagement produces the configuration. CheckFraudMConfiguration
 * returns null when the configuration is usable, or an Errors object listing every missing value.
 */
using System;
using _Host = Albeno.Pos.Hosts.Host;

namespace Albeno.Pos.LoyaltyWeb {

    internal class FraudConfigurator {

        internal static IFraudMConfiguration OnInitFraudManagement(_Host host) {
            return new FraudMConfiguration {
                UserName = host.User.Point.StaticItems.GetString(Hosts.StaticItemType.VirtualBasketUserName),
                PassWord = host.User.Point.StaticItems.GetString(Hosts.StaticItemType.VirtualBasketPassword),
                PartnerId = host.User.Point.StaticItems.GetInteger(Hosts.StaticItemType.IdPartnerViaMpc),
                LocationCode = host.User.Point.Sector.Id
            };
        }

        /// <summary>
        /// A null configuration yields a single error. Otherwise the method adds one line per
        /// missing setting, so every gap shows at once. Empty strings and a zero PartnerId or
        /// LocationCode count as missing. For example, an empty UserName and PartnerId 0 produce
        /// the header, a blank line and two bullet lines.
        /// </summary>
        internal static Errors CheckFraudMConfiguration(IFraudMConfiguration fraudMConfiguration) {
            if (fraudMConfiguration == null) {
                return new Errors("Ne postoje podaci konfiguracije koji su neophodni za rad sa virtualnom korpom.");
            }
            var errors = String.Empty;
            if (string.IsNullOrEmpty(fraudMConfiguration.UserName)) {
                errors += "* korisničko ime /SS 7590/" + Environment.NewLine;
            }
            if (string.IsNullOrEmpty(fraudMConfiguration.PassWord)) {
                errors += "* lozinka /SS 7591/" + Environment.NewLine;
            }
            if (fraudMConfiguration.PartnerId == 0) {
                errors += "* ID_Partner za slanje podataka u MPC /SS 7140/" + Environment.NewLine;
            }
            if (fraudMConfiguration.LocationCode == 0) {
                errors += "* Lokacija / objekat" + Environment.NewLine;
            }
            if (string.IsNullOrEmpty(errors)) {
                return null;
            }
            errors = "Podesite konfiguraciju za rad sa virtualnom korpom!!!" + Environment.NewLine + Environment.NewLine + errors;
            
            return new Errors(errors);
        }
    }
}
