/*
 * Reports a network adapter of this machine to the back office by calling a stored procedure
 * through the configured web service proxy. The constructor stores the data transfer
 * configuration, which supplies the service address, the proxy name and the method name used for
 * the call. Adapters builds the procedure parameters, calls WsProxy.CallWebService and unpacks the
 * reply with WsProxyHelper.Decompress_DataSet.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.SCO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Albeno.Pos.Hosts
{
	/// <summary>
	/// EpSignal implementation of back office communication adapter
	/// </summary>
	class EpSignalCommunicationAdapter : IBackOfficeCommunicationAdapter
	{
		/// <summary>
		/// The procedure and catalog names are instance fields that every Adapters call overwrites
		/// before use.
		/// </summary>
		private string procedure;

		private string Catalog;

		/// <summary>
		/// Data transfer configuration
		/// </summary>
		private readonly PrenosPodatakaEpSignalConfiguration PrenosPodatakaEpSignalConfiguration;

		/// <summary>
		/// Class constructor
		/// </summary>
		internal EpSignalCommunicationAdapter(PrenosPodatakaEpSignalConfiguration PrenosPodatakaEpSignalConfiguration)
		{
			this.PrenosPodatakaEpSignalConfiguration = PrenosPodatakaEpSignalConfiguration;
		}

		/// <summary>
		/// Sends a message to the back office server about a used adapter
		/// </summary>
		/// <param name="podsistem">Subsystem type</param>
		/// <param name="machineName">Name of the machine</param>
		/// <param name="platform">OS</param>
		/// <param name="version">Version</param>
		/// <param name="adapter">Adapter</param>
		public void Adapters(short podsistem, string machineName, string platform, string version, Adapter adapter)
		{
			procedure = "sp_InsUpdKorisnikAplLog";
			Catalog = "hubie";
			// Each parameter is a two-element array holding the parameter name and its value.
			// Machine name and OS values are read from Environment at call time, and the adapter
			// argument supplies description, name and address.
			List<object[]> procedureParameters = new List<object[]>(); 
			procedureParameters.Add(new object[] { "@Podsistem", (short)1 /*SCO*/ });
			procedureParameters.Add(new object[] { "@MachineName", Environment.MachineName });
			procedureParameters.Add(new object[] { "@OSPlatform", Environment.OSVersion.Platform.ToString() });
			procedureParameters.Add(new object[] { "@OSVersion", Environment.OSVersion.Version.ToString() });
			procedureParameters.Add(new object[] { "@AdapterDescription", adapter.Description });
			procedureParameters.Add(new object[] { "@AdapterName", adapter.Name });
			procedureParameters.Add(new object[] { "@MACAddress", adapter.Address });
			string service = this.PrenosPodatakaEpSignalConfiguration.service;
			string epSignalProxy = this.PrenosPodatakaEpSignalConfiguration.serviceName;
			string milesIzvrsiScalarFunction = this.PrenosPodatakaEpSignalConfiguration.serviceNonQueryMethod;
			// The argument array is positional: catalog first, then the parameter pairs, the
			// procedure name in the fifth slot and fixed null, empty and false values in the
			// remaining slots.
			object serviceResult = WsProxy.CallWebService(service, epSignalProxy, milesIzvrsiScalarFunction, new object[] { Catalog, procedureParameters.ToArray(), null, null, procedure, string.Empty, null, false });
			int retVal = -1;
			string txtResult = string.Empty;
			string proc_txtTraceError = string.Empty;
		
				WsProxyHelper proxyHelper = new WsProxyHelper();
				// The reply must be a byte array or null. A null reply reaches Decompress_DataSet,
				// where the MemoryStream constructor throws inside its try, so only the error text
				// is set.
				proxyHelper.Decompress_DataSet((Byte[])serviceResult, ref txtResult, ref proc_txtTraceError, ref retVal);
		}
	}
}
