/*
 * Runs a named stored procedure through a web service call instead of a direct database
 * connection, then unpacks the compressed byte reply into a DataSetErrorInfo. The service, its
 * name and its method come from configuration built for the configured server instance name.
 * Failures are not rethrown: SQL errors get an ErrorState chosen by severity class, other
 * exceptions clear the back-office flag, and both are logged and returned in the error fields.
 */
using System;
using ILogger = log4net.ILog;
using Albeno.Pos;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Hosts
{
    internal class KreirajDatasetErrorInfoViaService : IKreirajDatasetErrorInfoPodaciGenerator 
    {
        private IPosConfiguration posConfiguration;

        /// <summary>
        /// When no configuration is passed, it falls back to the one produced by the configuration
        /// manager factory.
        /// </summary>
        internal KreirajDatasetErrorInfoViaService(Albeno.Pos.Configuration.IPosConfiguration posConfiguration)
        {
            this.posConfiguration = posConfiguration;
            if (posConfiguration == null)
            {
                this.posConfiguration = new Albeno.Pos.Configuration.PosConfigurationManagerFactory().Create().Get();
            }
        }

        /// <summary>
        /// vrednost is an n-by-2 array of name and value pairs, imeBaze is sent as the catalog, and
        /// xPraznimDataSet decides whether errors are reported on a fresh empty set.
        /// </summary>
        public DataSetErrorInfo KreirajDatasetErrorInfoPodaci(string StoredProcedure, object[,] vrednost, bool xPraznimDataSet, string imeBaze)
        {
            DataSetErrorInfo dataset_return = new DataSetErrorInfo();

            // Length of a 2-D array counts every cell, so a 3-by-2 array gives 6 / 2 = 3 parameter
            // pairs.
            int pms = vrednost.Length / 2;

            try
            {
                string servis, servisnoime, servismetoda;
                string hostServer = this.posConfiguration.Server.InstanceName;

                PrenosPodatakaEpSignalConfiguration _prenosPodatakaEpSignalConfiguration = new PrenosPodatakaEpSignalConfiguration(hostServer);
                servis = _prenosPodatakaEpSignalConfiguration.service;
                servisnoime = _prenosPodatakaEpSignalConfiguration.serviceName;
                servismetoda = _prenosPodatakaEpSignalConfiguration.serviceSelectMethod;

                string cataloginit = imeBaze;
                string StoredProcedure_init = StoredProcedure;
                System.Collections.Generic.List<object[]> parametri_init = new System.Collections.Generic.List<object[]>();
                for (int i = 0; i < pms; i++)
                {
                    parametri_init.Add(new object[] { vrednost[i, 0].ToString(), vrednost[i, 1] }); 
                }

                // The remote method takes its arguments by position: catalog, parameter pairs, two
                // nulls, procedure name, an empty string, null and true.
                byte[] _byte = (byte[])WsProxy.CallWebService(servis, servisnoime, servismetoda, new object[] { cataloginit, parametri_init.ToArray(), null, null, StoredProcedure_init, string.Empty, null, true });
                int veryfikovano = -1;
                string fileName = string.Empty;
                string _proveranonenull = string.Empty;

                WsProxyHelper _wph = new WsProxyHelper();
                dataset_return = _wph.Decompress_DataSetErrorInfo(_byte, ref fileName, ref _proveranonenull, ref veryfikovano);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // With xPraznimDataSet set, the error is recorded on a new empty set rather than
                // on the set held so far.
                if (xPraznimDataSet)
                {
                    dataset_return = new DataSetErrorInfo();
                }

                dataset_return.ErrorMessage = ex.Message;

                // Class is the severity of the first SQL error. 18 gives Dialog; 20 also clears
                // the back-office flag and gives System; 11 gives System with the message template
                // at that index formatted with the service route and catalog; any other value
                // gives Normal.
                if (ex.Errors[0].Class == 18)
                {
                    dataset_return.ErrorState = ErrorState.Dialog;
                }
                else if (ex.Errors[0].Class == 20)
                {
                    Albeno.Pos.SCO.Configuration.SetValueBackOfficeExists(false);
                    dataset_return.ErrorState = ErrorState.System;
                }
                else if (ex.Errors[0].Class == 11)
                {
                    dataset_return.ErrorState = ErrorState.System;
                    dataset_return.ErrorMessage = string.Format(UI.Strings.List[682], "Via EpSignal", imeBaze);
                }
                else
                {
                    dataset_return.ErrorState = ErrorState.Normal;
                }



                Logger.Log.ErrorFormat(ex.Message);
            }
            catch (System.Exception ex)
            {
                if (xPraznimDataSet)
                {
                    dataset_return = new DataSetErrorInfo();
                }

                dataset_return.ErrorMessage = ex.Message;
                Albeno.Pos.SCO.Configuration.SetValueBackOfficeExists(false);
                Logger.Log.ErrorFormat(dataset_return.ErrorMessage);

      
            }

            return dataset_return;
        }

    }
}
