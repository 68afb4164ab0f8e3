/*
 * Declares the configuration contracts, with no implementation here. Entries are keyed by
 * EsirConfigurationEntryType. IDictionaryEsirFactory yields a dictionary of raw strings per entry,
 * and IEsirConfigurationValuesReader copies such a dictionary into an IEsirConfiguration.
 * IEsirConfigurationReader fills the same object from a path. Converters turn each string into its
 * typed value and back, and the registry describes entries by name and type.
 */
using Albeno.Fiscal.Srb;
using System;
using System.Collections.Generic;
namespace ESIR_API.Configurator
{
	public enum EsirConfigurationEntryType
	{
		host,
		servicePath,
		paperSize,
		verifyPin,
		port,
		baudRate,
		ProtocolType
	}

	public interface IDictionaryEsirFactory
	{
		IDictionary<EsirConfigurationEntryType, string> Create();
	}

	public interface IEsirConfiguration
	{
		string Host { get; set; }

		string ServicePath { get; set; }

		string VerifyPin { get; set; }

		int PortPrint { get; set; }

		int BaudRate { get; set; }

		AlbenoFiscalHelperSrb.PaperSizeEnum PaperSize { get; set; }

		QrCodeGenerateType ProtocolType { get; set; }
	}

	public interface IEsirConfigurationEntryInfo
	{
		EsirConfigurationEntryType EntryType { get; }

		Type SystemType { get; }

		string Name { get; }
	}

	public interface IEsirConfigurationEntryRegistry
	{
		string RootElementName { get; }

		IList<IEsirConfigurationEntryInfo> GetAllAttributes(string name);

		IEsirConfigurationEntryInfo GetAttribute(EsirConfigurationEntryType type);
	}

	public interface IEsirConfigurationReader
	{
		void Read(string path, IEsirConfiguration configuration);
	}

	public interface IEsirConfigurationValueConverterFactory
	{
		/// <summary>
		/// The caller picks T for each entry, so T has to agree with the property the entry fills,
		/// for example int to fill BaudRate.
		/// </summary>
		IEsirConfigurationValueConverter<T> Create<T>(EsirConfigurationEntryType entryType);
	}

	public interface IEsirConfigurationValueConverter<T>
	{
		T From(string value);

		string To(T value);
	}

	public interface IEsirConfigurationValuesReader
	{
		void Read(IDictionary<EsirConfigurationEntryType, string> values, IEsirConfiguration configuration);
	}
}
