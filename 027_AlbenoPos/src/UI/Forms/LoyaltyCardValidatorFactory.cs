/*
 * Builds loyalty card validators from point settings and, for most card types, starts online
 * fiscalization as a side effect. The constructor resolves the fiscalization service path once
 * through FiscalizationServicePathConfigValidator. Each Create call then loads the online
 * fiscalization configuration for that path and fills a LoyaltyCardConfigurator from the point's
 * static items. It then picks the validator class by card type. Any type other than Internal,
 * SuperCard and GarraNor falls through to LoyaltyLoyaltyCardValidator.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Replicator;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Creates the validator for a loyalty card type. For every type except GarraNor it also starts
    /// online fiscalization and exits the application if that fails.
    /// </summary>
    internal class LoyaltyCardValidatorFactory
    {
        private readonly Host host;
        private readonly Master owner;
        private IPrinterConfiguration printerConfiguration;
        private IMasterShortCutsDisplayLoyalty shortsCutsDisplayLoyalty;

        /// <summary>
        /// Fiscalization service path set in the constructor. It stays empty when online
        /// fiscalization is off.
        /// </summary>
        private string putanjaServisa = "";

        public LoyaltyCardValidatorFactory(Master owner , Host host , IPrinterConfiguration printerConfiguration, bool onLineFiscalization, IMasterShortCutsDisplayLoyalty shortsCutsDisplayLoyalty)
        {
            this.owner = owner ;
            this.host = host;
            IFiscalizationServicePathConfigValidator fiscalizationConfiguration = new FiscalizationServicePathConfigValidator( onLineFiscalization , printerConfiguration, host );
            this.putanjaServisa = fiscalizationConfiguration.FiscalizationServicePath;

            this.shortsCutsDisplayLoyalty = shortsCutsDisplayLoyalty;
            this.printerConfiguration = printerConfiguration;
        }

        public ILoyaltyCardValidator Create(LoyaltyCardType loyaltyCard)
        {
            ILoyaltyCardValidator validator;
            // The fiscalization configuration and its init object are built on every call, before
            // the card type is checked, GarraNor included.
            GetFiscalizationOnLineConfiguration getFiskalizaionOnLineConfiguration = new GetFiscalizationOnLineConfiguration(host, putanjaServisa);
            IFiscalizationOnLineConfiguration fiskalizaionOnLineConfiguration = getFiskalizaionOnLineConfiguration.GetConfiguration();

            FiscalizationOnLineInit fiskalizationInit = new FiscalizationOnLineInit(host, fiskalizaionOnLineConfiguration);

            ILoyaltyCardConfiguration loyaltyCardConfiguration = new LoyaltyCardConfigurator();
            // Credentials are read raw from static items. The configuration gets the converted
            // forms from WebConfiguratorSuperCard for every card type, not only SuperCard.
            IWebConfigurator webConfiguration = new WebConfiguratorSuperCard(host.User.Point.StaticItems.GetString(StaticItemType.LoyaltyCardWebUserName),
                host.User.Point.StaticItems.GetString(StaticItemType.LoyaltyCardWebPassword), true);

            // The static item holds seconds, so a stored 30 becomes 30000 ms.
            loyaltyCardConfiguration.TimeOutMillisec = host.User.Point.StaticItems.GetInteger(StaticItemType.LoyaltyCardWebTimeout) * 1000;
            loyaltyCardConfiguration.ApiUser = webConfiguration.UserNameConverted;
            loyaltyCardConfiguration.ApiPassword = webConfiguration.PasswordConverted;
            loyaltyCardConfiguration.CurrencyCode = this.host.User.Point.Sector.Unit.CurrencyDisplayShortName;
            loyaltyCardConfiguration.ProductCode = "1";
            loyaltyCardConfiguration.UnitCode = "KOM";
            loyaltyCardConfiguration.Istest = host.User.Point.StaticItems.GetBoolean(StaticItemType.LoyaltyCardWebIsTest);
            loyaltyCardConfiguration.LoyaltyServicePath = host.User.Point.StaticItems.GetString(StaticItemType.LoyaltyServicePath);

            // Each branch builds its validator before starting fiscalization, so a failed start
            // still leaves a built validator to return.
            if (loyaltyCard == LoyaltyCardType.Internal)
            {
                validator = new InternalLoyalaltyCardValidator(
                    this.owner ,
                    this.host , 
                    loyaltyCardConfiguration,
                    this.shortsCutsDisplayLoyalty,
                    ReplicatorManagerFactory.Create(host));

                this.ExitAppOnInitComponent(fiskalizationInit);

                return validator;
            }
            if (loyaltyCard == LoyaltyCardType.SuperCard)
            {
                // Only SuperCard gets a receipt executor, which is created from the printer
                // configuration.
                validator = new LoyaltySuperCardValidator(
                    this.owner,
                    this.host, 
                    loyaltyCardConfiguration,
                    this.shortsCutsDisplayLoyalty,
                    new VReceiptExecutorFactory().Create(this.printerConfiguration));

                this.ExitAppOnInitComponent(fiskalizationInit);

                return validator;
            }
            // GarraNor returns without starting online fiscalization.
            if (loyaltyCard == LoyaltyCardType.GarraNor)
            {
                validator = new LoyaltyGarraNorValidator(
                    this.owner,
                    this.host,
                    loyaltyCardConfiguration,
                    this.shortsCutsDisplayLoyalty);

                return validator;
            }

            validator = new LoyaltyLoyaltyCardValidator(
                this.owner ,
                this.host,
                loyaltyCardConfiguration);
            this.ExitAppOnInitComponent(fiskalizationInit);

            return validator;
        }

        /// <summary>
        /// InitComponents signals success with null. On error the message is shown and
        /// Application.Exit asks the message loops to close. Exit returns normally, so Create still
        /// goes on to return its validator.
        /// </summary>
        private void ExitAppOnInitComponent(FiscalizationOnLineInit fiscalizationInit)
        {
            Errors error = fiscalizationInit.InitComponents();
            if (error != null)
            {
                MessageAlert.Show(this.owner, error.Message);
                System.Windows.Forms.Application.Exit();
            }
        }
    }

    /// <summary>
    /// Resolves the service path. It is empty when online fiscalization is off; otherwise it is the
    /// thermal printer's setting, with the host static item used when that setting is empty.
    /// </summary>
    internal class FiscalizationServicePathConfigValidator : IFiscalizationServicePathConfigValidator 
    { 
        string fiscalizationServicePath = string.Empty;

        internal FiscalizationServicePathConfigValidator( bool onLineFiscalization, IPrinterConfiguration printerConfiguration, Host host) 
        {
            if (!onLineFiscalization) 
            { 
                return; 
            }

            // The cast fails for any configuration that is not a thermal printer one, and a null
            // configuration fails on the property read. Both are caught and treated as no path,
            // which then triggers the fallback.
            try
            {
                this.fiscalizationServicePath = ((IThermalPrinterConfiguration)printerConfiguration).FiskalizationService;
            } 
            catch
            {
                this.fiscalizationServicePath = string.Empty;
            }

            if (string.IsNullOrEmpty(fiscalizationServicePath))
            {
                fiscalizationServicePath = host.StaticItems.GetString(StaticItemType.FiscalizationServicePath);
            }
        }

        public string FiscalizationServicePath { get { return this.fiscalizationServicePath; } }
    }
}
