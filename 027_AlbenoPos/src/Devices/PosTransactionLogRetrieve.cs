/*
 * Reads the most recent row of the terminal transaction table and copies its columns into a
 * caller-owned PosTransactionParameters object. The caller keeps that reference and checks Ok
 * after Retrieve. The returned Errors is null on success and carries a message when no row exists
 * or the query throws. Ok is set only after every field has been copied, so an exception partway
 * through leaves it unset by this call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Devices
{
    class PosTransactionLogRetrieve : ILogRetriever
    {
        private readonly string connectionString;
        private readonly PosTransactionParameters parameters;
        /// <summary>
        /// Built once per instance: the thirteen column names are placed into the bracketed slots.
        /// TOP 1 with ORDER BY D_Ins DESC selects the row inserted last.
        /// </summary>
        private readonly string xQuery = string.Format(@"SELECT TOP 1 [{0}]
      ,[{1}]
      ,[{2}]
      ,[{3}]
      ,[{4}]
      ,[{5}]
      ,[{6}]
      ,[{7}]
      ,[{8}]
      ,[{9}]
      ,[{10}]
      ,[{11}]
      ,[{12}]
  FROM [Hubie_Pos].[dbo].[pos_TrTerminalTransakcija] 
  ORDER BY [D_Ins] DESC",
  "TransactionId",
  "TransactionName",
  "CardType",
  "CardNumber",
  "TransactionNumber",
  "AuthorizationCode",
  "Amount",
  "DatumVreme",
  "StateError",
  "TransactionIdentifier",
  "Amount2",
  "Installments",
  "Sequence");
        internal PosTransactionLogRetrieve(string connectionString, PosTransactionParameters parameters)
        {
            this.connectionString = connectionString;
            this.parameters = parameters;
        }

        public Errors Retrieve()
        {
            try
            {
                // The connection string goes both to the helper's constructor and to the query
                // call.
                IVratiPodatakExecuteTextWebServiceGenerator creat = new VratiPodatakExecuteTextSql(connectionString);
                DataSet dsDB = creat.GetDataSetExeTextConnectionString(xQuery, connectionString);
                // The copy happens only when the first table holds at least one row. An empty
                // result leaves parameters untouched.
                if (dsDB.Tables.Count > 0 && dsDB.Tables[0].Rows.Count > 0)
                {
                    parameters.TransactionId = dsDB.Tables[0].Rows[0]["TransactionId"].Convert2Int();
                    parameters.TransactionName = dsDB.Tables[0].Rows[0]["TransactionName"].ToString();
                    parameters.CardType = dsDB.Tables[0].Rows[0]["CardType"].ToString();
                    parameters.CardNumber = dsDB.Tables[0].Rows[0]["CardNumber"].ToString();
                    parameters.TransactionNumber = dsDB.Tables[0].Rows[0]["TransactionNumber"].ToString();
                    parameters.AuthorizationCode = dsDB.Tables[0].Rows[0]["AuthorizationCode"].ToString();
                    // Amount stores the sum of the Amount and Amount2 columns, so 70.00 plus 30.00
                    // gives 100.00.
                    parameters.Amount = dsDB.Tables[0].Rows[0]["Amount"].Convert2Decimal() + dsDB.Tables[0].Rows[0]["Amount2"].Convert2Decimal();
                    parameters.DatumVreme = dsDB.Tables[0].Rows[0]["DatumVreme"].Convert2Datum();
                    parameters.StateError = dsDB.Tables[0].Rows[0]["StateError"].Convert2Short();
                    parameters.TransactionIdentifier = dsDB.Tables[0].Rows[0]["TransactionIdentifier"].ToString();
                    parameters.Installments = dsDB.Tables[0].Rows[0]["Installments"].Convert2Short();
                    parameters.Sequence = dsDB.Tables[0].Rows[0]["Sequence"].Convert2Short();
                    
                    parameters.Ok = true;
                    OnLogger.OnInfoLog(string.Format("PosTransactionLogRetrieve parameters : TransactionName:{0}, TransactionNumber:{1}, TransactionIdentifier:{2}, Amount:{3}", parameters.TransactionName, parameters.TransactionNumber, parameters.TransactionIdentifier, parameters.Amount));
                    return null;
                }

                OnLogger.OnInfoLog("There is no row in table [pos_TrTerminalTransakcija]");
                // An empty table is reported as an error message rather than an exception, and Ok
                // stays as it was.
                return new Errors("Nema podataka o poslednjoj transakciji.");
            }
            catch (Exception ex)
            {
                OnLogger.OnErrorLog("Error while retrieving data from table [pos_TrTerminalTransakcija]", ex);
                // Any exception is logged and turned into an Errors value, so Retrieve itself does
                // not throw.
                return new Errors("Greška prilikom poziva podataka o poslednjoj transakciji.");
            }
        }
    }
}
