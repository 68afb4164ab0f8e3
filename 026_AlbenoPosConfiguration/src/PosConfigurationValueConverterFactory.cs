/*
 * Central table that maps each configuration entry type to the converter that turns its attribute
 * text into a typed value and back. The table is built once for each factory instance, in the
 * constructor. The int, string and boolean converters are each created once and shared by many
 * entries, while enum-like entries get converters of their own. Readers and writers get a
 * converter through Create<T>, and T must be the value type that entry's converter handles,
 * because the stored object is only cast when it is looked up.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
	class PosConfigurationValueConverterFactory : IPosConfigurationValueConverterFactory
	{
		/// <summary>
		/// Values are stored as object because the converters implement
		/// IPosConfigurationValueConverter for different T; the cast in Create restores the generic
		/// type.
		/// </summary>
		private IDictionary<PosConfigurationEntryType, object> converters;

		public PosConfigurationValueConverterFactory()
        {
            // Initialize runs from the constructor, so the table is complete before any Create
            // call.
            Initialize();
        }

		private void Initialize()
		{
            converters = new Dictionary<PosConfigurationEntryType, object>();
            
            // One instance of each basic converter is reused for every entry of its kind;
            // Int32Converter keeps no state, so sharing one instance changes nothing between
            // entries.
            Int32Converter int32Converter = new Int32Converter();
            StringConverter stringConverter = new StringConverter();
            BooleanConverter booleanConverter = new BooleanConverter();
            
			// Each entry type may be added only once: Dictionary.Add throws ArgumentException on a
			// duplicate key, which would make the constructor fail.
			converters.Add(PosConfigurationEntryType.PosNumber, int32Converter);
			// PosMode, QuantityWeight and ScaleModel use dedicated converters that map text to
			// enum values; for example, PosModeConverter reads "true" as TouchScreen and any other
			// text as Keyboard.
			converters.Add(PosConfigurationEntryType.PosMode, new PosModeConverter());
			converters.Add(PosConfigurationEntryType.Shutdown, new ShutdownConverter());
			converters.Add(PosConfigurationEntryType.SessionClose, new SessionCloseConverter());
			converters.Add(PosConfigurationEntryType.Split, new SplitConverter());
			converters.Add(PosConfigurationEntryType.Express, booleanConverter);
			converters.Add(PosConfigurationEntryType.QuantityWeight, new QuantityWeightBarcodeConverter());
            converters.Add(PosConfigurationEntryType.ReprintDisplay, booleanConverter);
            converters.Add(PosConfigurationEntryType.LicenseServer, stringConverter);
            converters.Add(PosConfigurationEntryType.SecondaryDisplay, booleanConverter);

            converters.Add(PosConfigurationEntryType.EftName, stringConverter);
            converters.Add(PosConfigurationEntryType.EftPort, int32Converter);
            converters.Add(PosConfigurationEntryType.EftInstallmentsCapability, booleanConverter);
            converters.Add(PosConfigurationEntryType.EftLoginRepeat, int32Converter);
            converters.Add(PosConfigurationEntryType.EftTransactionTimeout, int32Converter);
            converters.Add(PosConfigurationEntryType.EftPrintFlag, stringConverter);
            converters.Add(PosConfigurationEntryType.EftLanCommunication, booleanConverter);

            converters.Add(PosConfigurationEntryType.PrinterName, stringConverter);
            converters.Add(PosConfigurationEntryType.PrinterBaudRate, int32Converter);
            converters.Add(PosConfigurationEntryType.PrinterPort, int32Converter);
            converters.Add(PosConfigurationEntryType.PrinterPath, stringConverter);
            converters.Add(PosConfigurationEntryType.PrinterDisplayPort, int32Converter);
            converters.Add(PosConfigurationEntryType.FiskalizationService, stringConverter);
            converters.Add(PosConfigurationEntryType.ThermalPrinterPaperWidth, new ThermalPrinterPaperWidthConverter());
            converters.Add(PosConfigurationEntryType.TrainingMode, int32Converter);
            converters.Add(PosConfigurationEntryType.ProtocolType, new ThermalPrinterProtocolTypeConverter());
    
            converters.Add(PosConfigurationEntryType.ServerType, stringConverter);
            converters.Add(PosConfigurationEntryType.ServerInstanceName, stringConverter);
            converters.Add(PosConfigurationEntryType.ServerLogon, new LogonConverter());
            converters.Add(PosConfigurationEntryType.ServerCompanyCode, int32Converter);
            converters.Add(PosConfigurationEntryType.ServerAgentIp, stringConverter);

            // Every EpSignal entry is plain text, matching the string fields that
            // PosConfigurationFactory.CreateEpSignal sets, so values that look numeric, such as
            // the company code, pass through without being parsed.
            converters.Add(PosConfigurationEntryType.Sifra_Preduzeca, stringConverter);
            converters.Add(PosConfigurationEntryType.Jezik_Id, stringConverter);
            converters.Add(PosConfigurationEntryType.DB_Server, stringConverter);
            converters.Add(PosConfigurationEntryType.DB_Username, stringConverter);
            converters.Add(PosConfigurationEntryType.DB_Password, stringConverter);
            converters.Add(PosConfigurationEntryType.Sifra_OJ, stringConverter);
            converters.Add(PosConfigurationEntryType.Broj_Kase, stringConverter);
            converters.Add(PosConfigurationEntryType.Ip_Adresa, stringConverter);
            // This Port belongs to the EpSignal group and is text, unlike PrinterPort, EftPort and
            // the other ports, which are converted as int.
            converters.Add(PosConfigurationEntryType.Port, stringConverter);
            converters.Add(PosConfigurationEntryType.Interval_Slanja_Racuna, stringConverter);
            converters.Add(PosConfigurationEntryType.Interval_Provera_Konekcije, stringConverter);
            converters.Add(PosConfigurationEntryType.Interval_AgentBackup, stringConverter);
            converters.Add(PosConfigurationEntryType.TimeOutKonekcije, stringConverter);

            converters.Add(PosConfigurationEntryType.SerialPortReaderBaudRate, int32Converter);
            converters.Add(PosConfigurationEntryType.SerialPortReaderPort, int32Converter);

            converters.Add(PosConfigurationEntryType.InternalCardsServerUrl, stringConverter);
            converters.Add(PosConfigurationEntryType.InternalCardsHostname, stringConverter);
            converters.Add(PosConfigurationEntryType.InternalCardsValidMinutes, int32Converter);
            converters.Add(PosConfigurationEntryType.InternalCardsUseAlterTrack, booleanConverter);

			// ScaleModelConverter ignores its input: every text reads as DigiDs980 and every model
			// writes as "digi980".
			converters.Add(PosConfigurationEntryType.ScaleModel, new ScaleModelConverter());
			converters.Add(PosConfigurationEntryType.ScaleBaudRate, int32Converter);
			converters.Add(PosConfigurationEntryType.ScalePort, int32Converter);

            converters.Add(PosConfigurationEntryType.CheckoutScaleModel, new CheckoutScaleModelConverter());
            converters.Add(PosConfigurationEntryType.CheckoutScalePort, int32Converter);
            converters.Add(PosConfigurationEntryType.CheckoutScaleWeighingScale, booleanConverter);

            // The discount percent is parsed as a whole number, so a value such as "99.5" in the
            // file makes Convert.ToInt32 throw FormatException.
            converters.Add(PosConfigurationEntryType.KposDepartmentCode, int32Converter);
            converters.Add(PosConfigurationEntryType.KposDiscountPercent, int32Converter);

            converters.Add(PosConfigurationEntryType.WposHostname, stringConverter);
            converters.Add(PosConfigurationEntryType.WposDepartmentCode, int32Converter);
            converters.Add(PosConfigurationEntryType.WposAllowCoupons, booleanConverter);

            converters.Add(PosConfigurationEntryType.SposHostname, stringConverter);
            converters.Add(PosConfigurationEntryType.SposDepartmentCode, int32Converter);

            converters.Add(PosConfigurationEntryType.WinServiceIp, stringConverter);
            converters.Add(PosConfigurationEntryType.WinServicePort, int32Converter);

            converters.Add(PosConfigurationEntryType.LocalPathStarterExeption, stringConverter);

            // The SCO ports are ints, while the SCO password, model and barcode format are
            // strings.
            converters.Add(PosConfigurationEntryType.PortScoMain, int32Converter);
            converters.Add(PosConfigurationEntryType.PortScoCancel, int32Converter);
            converters.Add(PosConfigurationEntryType.PortScoPosEvents, int32Converter);
            converters.Add(PosConfigurationEntryType.PortScoCancelPosEvents, int32Converter);
            converters.Add(PosConfigurationEntryType.ScoPassword, stringConverter);
            converters.Add(PosConfigurationEntryType.ScoModel, stringConverter);
            converters.Add(PosConfigurationEntryType.ScoBarCodeGateExitFormat, stringConverter);
        }

        /// <summary>
        /// The same shared converter instance is returned on every call. An entry type missing from
        /// the table throws KeyNotFoundException, and a T that does not match the stored converter
        /// throws InvalidCastException. For example, Create&lt;string&gt;(PosNumber) finds
        /// Int32Converter, which is IPosConfigurationValueConverter&lt;int&gt;, so the cast fails.
        /// </summary>
        public IPosConfigurationValueConverter<T> Create<T>(PosConfigurationEntryType entryType)
        {
            return (IPosConfigurationValueConverter<T>)converters[entryType];
        }
	}
}
