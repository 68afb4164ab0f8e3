/*
 * Asks the signal agent web service to start a forced send of the given task ids for this point of
 * sale. Caller checks that a server configuration exists, packs the ids into a one-column table
 * with Prepare4Task, resolves the department code and calls the service through WsProxy; an empty
 * string reply means success.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.SCO;
using System;
using System.Collections.Generic;
using System.Data;

namespace Albeno.Pos.Hosts
{
	/// <summary>
	/// Prenos podataka - EpSignal util class
	/// </summary>
	class PrenosPodatakaEpSignal
	{
		internal bool Caller(Host host, List<int> list)
		{
			// Without a configured server nothing is sent and false is returned.
			if (host.PosConfigurationServer == null)
			{
				if (Logger.Log.IsInfoEnabled)
				{
					Logger.Log.InfoFormat("On PrenosPodatakaEpSignal --> Caller --> host.PosConfigurationServer not configured");
				}
				return false;
			}

			DataTable dtTasks = Prepare4Task(list);

			short podsistem = (short)host.PosNumber;
			int departmentCode = 0;
			// Any exception along the user, point and sector chain, such as a null link, gives 0,
			// and 0 makes the code fall back to the company department code.
			try
			{
				departmentCode = host.User.Point.Sector.Id;
			}
			catch
			{
				departmentCode = 0;
			}

			if (departmentCode == 0)
				departmentCode = host.GetCompany.DepartmentCode;

			string piInstanceName = host.PosConfigurationServer.InstanceName;

            PrenosPodatakaEpSignalConfiguration prenosPodatakaEpSignalConfiguration = new PrenosPodatakaEpSignalConfiguration(piInstanceName);

            string service = prenosPodatakaEpSignalConfiguration.service;
            string epSignalProxy = prenosPodatakaEpSignalConfiguration.serviceName;
            string milesIzvrsiScalarFunction = prenosPodatakaEpSignalConfiguration.SignalAgentWeb_InicirajSlanje_Forsirano;

            // Poziv EpSignalAgent web servisa
            object serviceResult = WsProxy.CallWebService(service, epSignalProxy, milesIzvrsiScalarFunction, new object[] { 
				departmentCode, 
				podsistem, 
				Guid.NewGuid(), 
				dtTasks });

			// A null reply throws on ToString and is turned into an error message. Any non-empty
			// reply text counts as an error: it is logged and Caller returns false.
			string errorMessage = string.Empty;
			try
			{
				errorMessage = serviceResult.ToString();
			}
			catch
			{
				errorMessage = "EpSignalAgent nije dostupan: podatak je NULL";
			}

			if (!string.IsNullOrEmpty(errorMessage))
			{
				if (Logger.Log.IsInfoEnabled)
				{
					Logger.Log.InfoFormat("Calling procedure " + milesIzvrsiScalarFunction + " via EpSignalAgent => Error: {0}.", errorMessage);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds a table named Task with one int Task_ID column and one row per id in list order.
		/// Duplicates are kept, an empty list gives an empty table, and a null list throws out of
		/// Caller.
		/// </summary>
		private DataTable Prepare4Task(List<int> ids)
		{
			DataTable t = new DataTable("Task");
			DataColumn c = new DataColumn("Task_ID", typeof(int));
			t.Columns.Add(c);

			DataRow r;

			foreach (int dt_id in ids)
			{
				r = t.NewRow();
				r["Task_ID"] = dt_id;
				t.Rows.Add(r);
			}
			return t;
		}
	}
}
