/*
 * Copies data between a local database and a server database on one background thread. Callers
 * queue Request objects with Push. The worker thread that Start launches polls the queue every 50
 * ms, runs the task picked by the request id, sets that id's event and, for requests that carry a
 * session, sends a Packet with the result code back through the Server. Ids 1 to 4 copy server
 * catalogs into the local database; ids 5 to 8 send local records to the server inside server
 * transactions; id 9 sends recent records by global id and then runs a local backup procedure.
 * Progress markers live in the configuration store under three-digit keys (id 5 uses "005") and
 * are written only after the destination has accepted the data.
 */
namespace Albeno.Pos.Agent {
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.SqlClient;
	using System.Threading;

	using log4net;

    using Albeno.Pos.Configuration;

	/// <summary>
	/// Set ServerDatabaseServerName, LocalDatabaseConnectionString and a positive Unit before
	/// calling Start, because Start refuses to run without the server name and Unit.
	/// </summary>
	public class Replicator {
		/// <summary>
		/// Sizes the per-id arrays to slots 0 to 9, so request ids 1 to 9 index them directly.
		/// </summary>
		public const int REQUESTS = 10;

		private ISystemConfigurationManager systemConfigurationManager;

		public string ServerDatabaseServerName;
		public string LocalDatabaseConnectionString;

		private Server server;
		private bool started;

		public int Unit;

		/// <summary>
		/// Only slots 5 to 9 get values, set in the constructor; every other slot stays 0.
		/// </summary>
		public int[] Counts = new int[REQUESTS];
		/// <summary>
		/// One event per request id, created signalled; the worker sets the event for each id it
		/// finishes.
		/// </summary>
		public ManualResetEvent[] Events = new ManualResetEvent[REQUESTS];
		public int[] Order = { 1, 2, 3, 4, 5, 7, 6, 8, 9 };
		public int[] Periods = new int[REQUESTS];
		/// <summary>
		/// Push runs on caller threads and Peek runs on the worker, so both lock this queue.
		/// </summary>
		private readonly Queue queue = new Queue();

		private Thread _Worker;
		private int fkOrgUnit;

		public bool Started {
			get { return started; }
		}

		public Replicator() {
			for (int idx = 0; idx < REQUESTS; idx++) {
				Events[idx] = new ManualResetEvent(true);
			}

			// Counts and Periods start with equal values for ids 5 to 9: 15 for ids 5 to 7, 60 for
			// id 8 and 30 for id 9.
			Counts[5] = Periods[5] = 15;
			Counts[6] = Periods[6] = 15;
			Counts[7] = Periods[7] = 15;
			Counts[8] = Periods[8] = 60;
			Counts[9] = Periods[9] = 30;
		}

		public ISystemConfigurationManager SystemConfigurationManager {
			set { systemConfigurationManager = value; }
		}

		private DateTime Last(int id) {
			DateTime last = systemConfigurationManager.GetDateTime(id.ToString("000"));

			return last != DateTime.MinValue ? last : new DateTime(1800, 1, 1);
		}

		/// <summary>
		/// -1 stands for "no pointer stored", so a first run starts from pointer 0, before every
		/// record.
		/// </summary>
		private long LastPtr(int id) {
			long last = systemConfigurationManager.GetInt64(id.ToString("000"));

			return last != -1 ? last : 0;
		}

		/// <summary>
		/// Writes under the same "000"-formatted key that LastPtr(int) reads, so LastPtr(0, x)
		/// moves TaskRecent's position to x.
		/// </summary>
		private void LastPtr(int id, long last) {
            systemConfigurationManager.SetInt64(id.ToString("000"), last);
		}

		/// <summary>
		/// Stores the high-water time that Last(id) returns on the next run.
		/// </summary>
		private void Last2(int id, DateTime last) {
            systemConfigurationManager.SetDateTime(id.ToString("000"), last);
		}

		private void LastPtr2(int id, long last) {
			systemConfigurationManager.SetInt64(id.ToString("000"), last);
		}

		/// <summary>
		/// Dequeues rather than peeks: it removes the oldest request and returns it, or returns
		/// null when the queue is empty.
		/// </summary>
		private Request Peek() {
			Request request = null;

			lock (queue) {
				if (queue.Count > 0){
					request = (Request) queue.Dequeue();
				}
			}

			return request;
		}

		public void Push(Request request) {
			lock (queue) {
				queue.Enqueue(request);
			}
		}

		/// <summary>
		/// Returns false and changes nothing when already started, when server or
		/// ServerDatabaseServerName is null, or when Unit is 0 or less. Otherwise it looks up
		/// fkOrgUnit, builds the configuration manager and starts the worker. On failure it aborts
		/// any worker it created and clears server.
		/// </summary>
		public bool Start(Server server, int posNumber) {
			if (started)
				return false;

			if (server == null)
				return false;

			if (ServerDatabaseServerName == null)
				return false;

			if (Unit <= 0)
				return false;

			// Both lookups return 0 both for "no row" and for any error, so 0 sends the lookup to
			// the local database. If that also fails, fkOrgUnit stays 0 and is still passed to
			// TaskSmGet.
			fkOrgUnit = GetFkOrgUnit(posNumber);
			if (fkOrgUnit == 0) fkOrgUnit = GetFkOrgUnitLocal(posNumber);
			if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Got FkOrgUnit from database: {0}", fkOrgUnit);

			this.server = server;
			try {
                // Replaces any manager set through the SystemConfigurationManager setter. It must
                // exist before the worker starts, because every task reads its progress markers
                // from it.
                systemConfigurationManager = new ConfigurationManagerFactory(LocalDatabaseConnectionString).
                    Create(ConfigurationDomainType.Agent);

				ThreadStart starter = Worker;
				_Worker = new Thread(starter);
				_Worker.Start();

				// Yields the rest of the time slice so the new thread can get scheduled before
				// started is raised.
				Thread.Sleep(0);
				started = true;

				return true;
			} catch (Exception e) {
                Logger.Log.Fatal(string.Format("Cannot start replicator. {0}", e.Message), e);
                Logger.AgentLogDataBase("FATAL","Cannot start replicator.",e.Message);
			}

			// Reached only after an exception, and then started was never set.
			if (_Worker != null && _Worker.IsAlive) {
				_Worker.Abort();
				_Worker.Join();
			}

			_Worker = null;
			this.server = null;

			return false;
		}

		/// <summary>
		/// Lowers started first and then aborts the worker and waits for it to end. Requests still
		/// in the queue stay there.
		/// </summary>
		public void Stop() {
			if (!started)
				return;

			started = false;

			if (_Worker != null && _Worker.IsAlive) {
				_Worker.Abort();
				_Worker.Join();
			}

			_Worker = null;
			server = null;
		}

		/// <summary>
		/// Runs the local lookup procedure with Unit and posNumber and returns fk_OrgJed from the
		/// first row. No rows, a non-int column or any database error gives 0. The finally block
		/// closes the connection even on the early returns.
		/// </summary>
		public int GetFkOrgUnitLocal(int posNumber) 
		{
			Logger.Log.InfoFormat("Getting FkOrgUnit (Locally) unit:{0}, posNumber{1}", Unit, posNumber);
			try
			{

				SqlConnection connection = new SqlConnection(LocalDatabaseConnectionString);

				SqlCommand command = new SqlCommand("sp_PosGetOrgJedKaseLocal", connection);

				command.CommandType = CommandType.StoredProcedure;
				command.CommandTimeout = 60;

				command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = Unit;
				command.Parameters.Add("@brojKase", SqlDbType.Int).Value = posNumber;

				SqlDataAdapter adapter = new SqlDataAdapter(command);
				DataSet result = new DataSet();

				try
				{
					if (connection.State != ConnectionState.Open)
						connection.Open();

					adapter.Fill(result);

					if (result.Tables[0].Rows.Count == 0)
						return 0;

					return (int) result.Tables[0].Rows[0]["fk_OrgJed"];
				}
				catch (Exception e)
				{
                    Logger.Log.Error(string.Format("Cannot get FkOrgUnit (Locally). {0}", e.Message), e);
                    Logger.AgentLogDataBase("ERROR","Cannot get FkOrgUnit  (Locally)",e.Message);
				}
				finally
				{
					if (connection.State != ConnectionState.Closed)
						connection.Close();
				}
			}
			catch 
			{ }
			return 0;
		}


		/// <summary>
		/// The same lookup as GetFkOrgUnitLocal, but against the hubie_pos catalog on
		/// ServerDatabaseServerName with a fixed SQL login. It returns 0 on no rows or on any
		/// error.
		/// </summary>
		private int GetFkOrgUnit(int posNumber) 
		{
			Logger.Log.InfoFormat("Getting FkOrgUnit from server {0}", ServerDatabaseServerName);
			try
			{

				SqlConnection connection = new SqlConnection("data source=" + ServerDatabaseServerName + ";initial catalog=hubie_pos;user id=posnet;password=YOUR_PASSWORD");

				SqlCommand command = new SqlCommand("sp_PosGetOrgJedKase", connection);
				
				command.CommandType = CommandType.StoredProcedure;
				command.CommandTimeout = 60;

				command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = Unit;
				command.Parameters.Add("@brojKase", SqlDbType.Int).Value = posNumber;

				SqlDataAdapter adapter = new SqlDataAdapter(command);
				DataSet result = new DataSet();

				try
				{
					connection.Open();
					adapter.Fill(result);

					if (result.Tables[0].Rows.Count == 0)
						return 0;

					return (int) result.Tables[0].Rows[0]["fk_OrgJed"];
				}
				catch (Exception e)
				{
					Logger.Log.Error(string.Format("Cannot get FkOrgUnit. {0}", e.Message), e);
                    Logger.AgentLogDataBase("ERROR", "Cannot get FkOrgUnit", e.Message);
				}
				finally
				{
					if (connection.State != ConnectionState.Closed)
						connection.Close();
				}
			}
			catch 
			{ }
			return 0;
		}

		/// <summary>
		/// Runs the local backup procedure with the stored pointers of tasks 5, 7 and 6, in that
		/// parameter order. It returns 0 on success and 4 on any failure; the connection is closed
		/// either way.
		/// </summary>
		private int TaskBack()  {
			int ret = 4;

			try
			{
				SqlConnection connection = new SqlConnection(LocalDatabaseConnectionString);

				SqlCommand command = new SqlCommand("sp_agentBackup", connection);
				
				command.CommandType = CommandType.StoredProcedure;
				command.CommandTimeout = 60;

				command.Parameters.Add("@pk_racun", SqlDbType.BigInt).Value = LastPtr(5);
				command.Parameters.Add("@pk_kolekcija", SqlDbType.BigInt).Value = LastPtr(7);
				command.Parameters.Add("@pk_RacunFinTransAnalitika", SqlDbType.BigInt).Value = LastPtr(6);

				try {
					connection.Open();
					command.ExecuteNonQuery();

					ret = 0;
				} catch (Exception e) {
                    Logger.Log.Error(string.Format("Cannot perform TaskBack(). {0}", e.Message), e);
                    Logger.AgentLogDataBase("ERROR","Cannot perform TaskBack().",e.Message);
				}

				if (connection.State != ConnectionState.Closed) {
					connection.Close();
				}
			}
			catch 
			{}
			return ret;
		}

		/// <summary>
		/// Sends rows selected by time from the local database to the server. The local catalog
		/// returns table 0, whose first row holds the new high-water time and a semicolon-separated
		/// procedure list, and table i+1, which holds the rows for procs[i]. Every row runs on the
		/// server in one transaction. After the commit it stores the new time and clears the local
		/// logs for that period. It returns 0 on success and 4 otherwise.
		/// </summary>
		private int TaskMsList(int id) {
			int ret = 4;
			DateTime dt = new DateTime(1900,1,1), dtLast = new DateTime(1900,1,1);
			try {
				SqlConnection scon = new SqlConnection(LocalDatabaseConnectionString);
				SqlCommand scom = new SqlCommand("sp_agentGetList", scon);

				scom.CommandType = CommandType.StoredProcedure;
				scom.CommandTimeout = 60;

                dt = Last(id);
				scom.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = Unit;
				scom.Parameters.Add("@id", SqlDbType.Int).Value = id;
                scom.Parameters.Add("@vreme", SqlDbType.DateTime).Value = dt;
				SqlDataAdapter sda = new SqlDataAdapter(scom);
				DataSet ds = new DataSet();

				sda.Fill(ds);

				// With only a header table, or none, nothing is sent and ret stays 4.
				if (ds.Tables.Count > 1) {
					dtLast = (DateTime)ds.Tables[0].Rows[0][0];
					// For example, a list "a;b" sends table 1's rows through procedure a and table
					// 2's rows through procedure b.
					string[] procs = ds.Tables[0].Rows[0][1].ToString().Split(';');
					SqlConnection rscon = new SqlConnection("data source=" + ServerDatabaseServerName + ";initial catalog=hubie_pos;user id=posnet;password=YOUR_PASSWORD");
					rscon.Open();
					SqlCommand rscom = rscon.CreateCommand();
				
					rscom.CommandType = CommandType.StoredProcedure;
					rscom.CommandTimeout = 60;
					SqlTransaction trans = rscon.BeginTransaction();

					try {
						for (int i = 0; i < procs.Length; i++) {
							DataTable dt1 = ds.Tables[i + 1];

							rscom.Transaction = trans;
							rscom.CommandText = procs[i];
							rscom.Parameters.Clear();

							// Parameters take their names from the column names, and values are
							// assigned by position j below. RETURN_VALUE is added last, so it sits
							// past the last column and is never overwritten.
							foreach (DataColumn dc in dt1.Columns)
								rscom.Parameters.Add(dc.ColumnName, dc.DataType);

							rscom.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
							foreach (DataRow dr in dt1.Rows) {
								for (int j = 0; j < dt1.Columns.Count; j++)
									rscom.Parameters[j].Value = dr[j];

								rscom.ExecuteNonQuery();

								// The server procedure signals rejection by returning 0. The throw
								// skips the commit and the saving of the time.
								if ((int) rscom.Parameters["RETURN_VALUE"].Value == 0)
									throw new Exception("[RETURN_VALUE]");
							}
						}

						// The new time is saved locally only after the server commit.
						if (trans != null) trans.Commit();
						Last2(id, dtLast);
						ret = 0;
					} catch (Exception e)	{
                        Logger.Log.Warn(string.Format("Cannot perform TaskMSList(). {0}", e.Message), e);
                        Logger.AgentLogDataBase("WARN","Cannot perform TaskMSList().",e.Message);
					}
					// Any path that did not reach ret = 0 rolls back the whole batch, so the
					// server keeps none of this run's rows.
					if (trans != null && ret != 0) trans.Rollback();
					if (rscon.State != ConnectionState.Closed)
						rscon.Close();
				}
			} catch (Exception e) {
                Logger.Log.Warn(string.Format("Cannot perform TaskMSList(). {0}", e.Message), e);
                Logger.AgentLogDataBase("WARN","Cannot perform TaskMSList().",e.Message);
			}

            // Local logs are cleared only after a successful transfer, for the window from the
            // previous time dt to the new time dtLast.
            if (ret == 0) DeleteLogTables("sp_AgentSetLogPosTimeline", dt, dtLast);
			return ret;
		}
        

        /// <summary>
        /// Deletes local log rows tied to the named agent procedure for the given period. Errors
        /// are written only to the debug log and are not passed on, so the caller's result does not
        /// depend on them. The connection is closed and disposed in finally.
        /// </summary>
        private void DeleteLogTables(string procedure, DateTime dt, DateTime dtLast) {
            SqlConnection scon2 = new SqlConnection();
            try {
                if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Preparing to exec sp_AgentDeleteLogs for table used in [{0}]; period => {1} - {2}", procedure, dt, dtLast);
                scon2.ConnectionString = LocalDatabaseConnectionString;
                using (SqlCommand command2 = new SqlCommand("sp_AgentDeleteLogs", scon2)) {
                    command2.CommandType = CommandType.StoredProcedure;
                    command2.CommandTimeout = 60;
                    command2.Parameters.Add("@AgentProcedure", SqlDbType.NVarChar, 100).Value = procedure;
                    command2.Parameters.Add("@DatumOd", SqlDbType.DateTime).Value = dt;
                    command2.Parameters.Add("@datumDo", SqlDbType.DateTime).Value = dtLast;
                    if (scon2.State != ConnectionState.Open) scon2.Open();
                    command2.ExecuteNonQuery();
                }
            } catch(Exception exx) {
                if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Exception error: sp_AgentDeleteLogs for table used in [{0}]; period => {1} - {2}; {3}", procedure, dt, dtLast, exx.Message);
            } finally {
                if (scon2.State != ConnectionState.Closed) scon2.Close();
                scon2.Dispose();
                if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Finished exec sp_AgentDeleteLogs for table used in [{0}]; period => {1} - {2}", procedure, dt, dtLast);
            }
        }

		private int TaskMsPtr(int id, long count) {
            if(Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Replicator.TaskMSPtr({0}, {1})", id, count);
            int ret = 4;
			try {
				SqlConnection scon = new SqlConnection(LocalDatabaseConnectionString);
				SqlCommand scom = new SqlCommand("sp_agentGetPkid", scon);

				scom.CommandType = CommandType.StoredProcedure;
				scom.CommandTimeout = 60;

                scom.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = Unit;
				scom.Parameters.Add("@id", SqlDbType.Int).Value = id;
				scom.Parameters.Add("@pk_id", SqlDbType.BigInt);
				scom.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
				SqlDataAdapter sda = new SqlDataAdapter(scom);
				DataSet ds = new DataSet();
				
				SqlConnection rscon = new SqlConnection("data source=" + ServerDatabaseServerName + ";initial catalog=hubie_pos;user id=posnet;password=YOUR_PASSWORD");
				SqlCommand rscom = rscon.CreateCommand();

				rscom.CommandType = CommandType.StoredProcedure;
				rscom.CommandTimeout = 60;

				SqlTransaction trans = null;
				string[] procs = null;
				// Starts after the stored pointer, or at 0 when none is stored.
				long last = LastPtr(id);
			    if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Last transferred ptr for task id = {0} was {1}", id, last);
                    try {
                        if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Opening local connection {0}", scon.DataSource);
                        if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Opening server connection {0}", rscon.DataSource);
						scon.Open();
						rscon.Open();

						while (count > 0) {
							if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Getting catalog (sp_agentGetPkid) for task id = {0}", id);
                            // Empties the rows left from the previous record so that Fill does not
                            // add the new rows to them.
                            ds.Clear();
							scom.Parameters["@pk_id"].Value = last;
							sda.Fill(ds);
							// The local procedure's return value is the pointer of the record just
							// fetched. A value of 0 or less means nothing is left to send.
							last = long.Parse(scom.Parameters["RETURN_VALUE"].Value.ToString());
							if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Next id for transfer {0} has been retrieved.", last);
							if (last > 0) {
								// Reads the procedure list from the first record only; later
								// records reuse it.
								if (procs == null) procs = ds.Tables[0].Rows[0][0].ToString().Split(';');
								if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Destination source procedures got from catalog are: {0}", string.Join(";", procs));

								Logger.Log.Debug("Beginning destination transaction.");
								trans = rscon.BeginTransaction();
								if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Preparing the first destination command {0}.", procs[0]);
								rscom.Transaction = trans;
								rscom.CommandText = procs[0];
								DataTable dt1 = ds.Tables[1];
								rscom.Parameters.Clear();

                                // The header procedure gets the values from row 0 of table 1 only.
                                for (int i = 0; i < dt1.Columns.Count; i++) {
									if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Adding parameter {0} to the command.", dt1.Columns[i].ColumnName);
                                    rscom.Parameters.Add(dt1.Columns[i].ColumnName, dt1.Columns[i].DataType).Value = dt1.Rows[0][i];
                                }

								rscom.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
                                rscom.ExecuteNonQuery();
								long pktr = long.Parse(rscom.Parameters["RETURN_VALUE"].Value.ToString());
								if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("First destination procedure has been executed succesfully. Ptr (proc return value) was {0}", pktr);

                                // For example, pktr 0 aborts the record. A pktr of 57 sends every
                                // child row with @header 57. A negative pktr skips the children
                                // but still commits and moves the pointer, which the logged
                                // message describes as the record already being present.
                                if (pktr == 0) {
                                    Logger.Log.WarnFormat("Procedure {0} has returned 0. Aborting transfer.", procs[0]);
                                    Logger.AgentLogDataBase("WARN", "Procedure has returned 0. Aborting transfer.", procs[0]);
                                    throw new Exception("TaskMSPtr Error[Header]");
                                } 
								
								if(pktr > 0) {
									for (int i = 1; i < procs.Length; i++) {
										dt1 = ds.Tables[i + 1];

										if (dt1.Rows.Count > 0) {
											if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Preparing the next destination command {0}.", procs[i]);
											rscom.CommandText = procs[i];
											rscom.Parameters.Clear();
											
											foreach (DataColumn dc in dt1.Columns) {
												if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Adding parameter {0} to the command.", dc.ColumnName);
												rscom.Parameters.Add(dc.ColumnName, dc.DataType);
                                            }

											rscom.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
											Logger.Log.Debug("Adding @header parameter to the command.");
											// Added after RETURN_VALUE, so the positional loop
											// below fills only the column parameters and keeps
											// @header fixed for every row.
											rscom.Parameters.Add("@header", SqlDbType.BigInt).Value = pktr;
											
											foreach (DataRow dr in dt1.Rows) {
												for (int j = 0; j < dt1.Columns.Count; j++)
													rscom.Parameters[j].Value = dr[j];

												rscom.ExecuteNonQuery();

                                                if ((int)rscom.Parameters["RETURN_VALUE"].Value == 0) {
                                                    Logger.Log.WarnFormat("Procedure {0} has returned 0. Aborting transfer.", procs[i]);
                                                    Logger.AgentLogDataBase("WARN", "Procedure has returned 0. Aborting transfer.", procs[i]);
                                                    throw new Exception("TaskMSPtr Error[Linked Table]");
                                                }
											}
										}
									}
								}else{
                                    Logger.Log.Debug("First stored procedure has already found the entity designated for transfer.");
                                }

								Logger.Log.Debug("Commiting transaction.");
								if (trans != null) trans.Commit();
                                if(Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Setting last trasnferred ptr for task id = {0} to {1}", id, last);
                                // The pointer is saved after the commit, so the next call starts
                                // after this record only once the server holds it.
                                LastPtr2(id, last);
								
								count--;
							} else {
								// No more records: this ends the loop and marks the run as
								// successful.
								count = 0;
							}
						}

						if (count == 0) {
							ret = 0;
						}
					} catch (Exception e) {
                        Logger.Log.Warn(string.Format("Cannot perform TaskMSPtr(). {0}", e.Message), e);
                        Logger.AgentLogDataBase("WARN","Cannot perform TaskMSPtr()",e.Message);
					}
					Logger.Log.Debug("Cancelling command execution. Rolling back transaction. Closing both connections.");
					// Rolls back only the transaction still open for the failing record. Records
					// committed earlier stay on the server, and their pointer is already saved.
					rscom.Cancel();
					if (trans != null && ret != 0) trans.Rollback();
					if (scon.State != ConnectionState.Closed) scon.Close();
					if (rscon.State != ConnectionState.Closed) rscon.Close();
			} catch (Exception e) {
                Logger.Log.Warn(string.Format("Cannot perform TaskMSPtr(). {0}", e.Message), e);
                Logger.AgentLogDataBase("WARN","Cannot perform TaskMSPtr()",e.Message);
			}
			return ret;
		}

		/// <summary>
		/// Walks the local records after pointer 0 ("000"), up to count of them. A record whose
		/// global id the server already holds only moves the pointer forward; any other record is
		/// fetched and sent first. Any exception ends the walk with the pointer still on the last
		/// finished record, so the next call picks up from there.
		/// </summary>
		private void TaskRecent(long count) {
			try {
				long ptr = 0;
				Guid gptr = Guid.Empty;

				long last = LastPtr(0);
				
				// TaskRecentNext returns false both when nothing is left and on any database
				// error, so either case ends the loop without an exception.
				while (count > 0 && TaskRecentNext(last, ref ptr, ref gptr))
				{
					count--;
					if (TaskRecentExist(gptr))
					{
						LastPtr(0, last = ptr);
					} else {
						DataSet ds = new DataSet();
						
						TaskRecentGet(ptr, ds);
						TaskRecentSet(ptr, gptr, ds);

						LastPtr(0, last = ptr);
					}
				}
			} catch(Exception e) {
				Logger.Log.Error(string.Format("Cannot perform TaskRecent(). {0}", e.Message), e);
				Logger.AgentLogDataBase("ERROR","Cannot perform TaskRecent().",e.Message);
			}
		}

		/// <summary>
		/// Reads the first result row: column 0 is the pointer and column 1 is the global id. It
		/// returns false when there is no row, when the pointer is 0 or less, or on any error. ptr
		/// can already be changed when false comes back.
		/// </summary>
		private bool TaskRecentNext(long last, ref long ptr, ref Guid gptr) {
			try
			{
				SqlConnection connection = new SqlConnection(LocalDatabaseConnectionString);
				SqlCommand command = new SqlCommand("sp_agentRecentNext", connection);
				
				command.CommandType = CommandType.StoredProcedure;
				command.CommandTimeout = 60;

				command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = Unit;
				command.Parameters.Add("@pk_id", SqlDbType.BigInt).Value = last;
				command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

				SqlDataAdapter adapter = new SqlDataAdapter(command);
				DataSet result = new DataSet();

				adapter.Fill(result);

				if (result.Tables.Count > 0 && result.Tables[0].Rows.Count > 0)
				{
					ptr = long.Parse(result.Tables[0].Rows[0][0].ToString());
					if (ptr > 0)
					{
						gptr = (Guid) result.Tables[0].Rows[0][1];
						return true;
					}
				}
			}
			catch 
			{}
			return false;
		}

		/// <summary>
		/// A server return value above 0 means the global id is already there. Exceptions are not
		/// caught and reach TaskRecent's handler.
		/// </summary>
		private bool TaskRecentExist(Guid gptr)
		{
			SqlConnection connection = new SqlConnection("data source=" + ServerDatabaseServerName + ";initial catalog=hubie_pos;user id=posnet;password=YOUR_PASSWORD");
			SqlCommand command = new SqlCommand("sp_agentRecentExist", connection);
				
			command.CommandType = CommandType.StoredProcedure;
			command.CommandTimeout = 60;

			command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = Unit;
			command.Parameters.Add("@global_id", SqlDbType.UniqueIdentifier).Value = gptr;
			command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

			SqlDataAdapter adapter = new SqlDataAdapter(command);
			DataSet result = new DataSet();

			adapter.Fill(result);
			
			return long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString()) > 0;
		}
		
		/// <summary>
		/// Fills ds with the same table layout TaskMsPtr reads: the procedure list in table 0, the
		/// header in table 1 and the children from table 2 on. A positive return value counts as
		/// failure and throws.
		/// </summary>
		private void TaskRecentGet(long ptr, DataSet ds) {
			SqlConnection connection = new SqlConnection(LocalDatabaseConnectionString);
			SqlCommand command = new SqlCommand("sp_agentRecentGet", connection);
				
			command.CommandType = CommandType.StoredProcedure;
			command.CommandTimeout = 60;
					
			command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = Unit;
			command.Parameters.Add("@pk_id", SqlDbType.BigInt).Value = ptr;
			command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;

			SqlDataAdapter adapter = new SqlDataAdapter(command);

			adapter.Fill(ds);
			if (long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString()) > 0)
			{
				throw new Exception("TaskRecentGet Error");
			}
		}

		/// <summary>
		/// Sends one record fetched by TaskRecentGet in a single server transaction. Any nonzero
		/// header key, negative ones included, goes on to the child tables. On failure it rolls
		/// back, closes the connection and rethrows, so TaskRecent stops before moving the pointer.
		/// </summary>
		private void TaskRecentSet(long ptr, Guid gptr, DataSet ds) {
			SqlConnection connection = new SqlConnection("data source=" + ServerDatabaseServerName + ";initial catalog=hubie_pos;user id=posnet;password=YOUR_PASSWORD");

			SqlCommand command = connection.CreateCommand();
			command.CommandType = CommandType.StoredProcedure;
			command.CommandTimeout = 60;

			SqlTransaction trans = null;
			try
			{
				connection.Open();
				trans = connection.BeginTransaction();
				
				command.Transaction = trans;

				// Each procedure name matches the table at the next index: procs[0] uses table 1
				// and procs[i] uses table i+1.
				string[] procs = ds.Tables[0].Rows[0][0].ToString().Split(';');
				command.CommandText = procs[0];
				DataTable dt = ds.Tables[1];
				
				for (int i = 0; i < dt.Columns.Count; i++)
					command.Parameters.Add(dt.Columns[i].ColumnName, dt.Columns[i].DataType).Value = dt.Rows[0][i];

				command.Parameters.Add("RETURN_VALUE", SqlDbType.BigInt).Direction = ParameterDirection.ReturnValue;
				command.ExecuteNonQuery();
				long pktr = long.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());

				if (pktr == 0)
				{
					throw new Exception("TaskRecentSet Error[Header]");
				} 
								
				for (int i = 1; i < procs.Length; i++)
				{
					dt = ds.Tables[i + 1];
                    
					if (dt.Rows.Count > 0)
					{
						command.CommandText = procs[i];
						command.Parameters.Clear();
                                        
						foreach (DataColumn dc in dt.Columns)
							command.Parameters.Add(dc.ColumnName, dc.DataType);

						command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
						command.Parameters.Add("@header", SqlDbType.BigInt).Value = pktr;
                                        
						foreach (DataRow dr in dt.Rows)
						{
							for (int j = 0; j < dt.Columns.Count; j++)
								command.Parameters[j].Value = dr[j];

							command.ExecuteNonQuery();

                            if ((int)command.Parameters["RETURN_VALUE"].Value == 0)
                            {
                                throw new Exception("TaskRecentSet Error[Linked Table]");
                            }
						}
					}
				}
                
				trans.Commit();
				connection.Close();
			} 
			catch (Exception)
			{
				if (trans != null) trans.Rollback();
				if (connection.State != ConnectionState.Closed) connection.Close();

				throw;
			}
		}

		/// <summary>
		/// Copies server catalog changes made since the stored time into the local database,
		/// filtered by Unit, id and fkOrgUnit. The local procedures run without a transaction, so
		/// rows applied before a failure stay. The stored time moves forward only when every row
		/// succeeds, so a failed run is repeated from the old time. It returns 0 on success and 4
		/// otherwise.
		/// </summary>
		private int TaskSmGet(int id) {
			int ret = 4;
			try {
				SqlConnection scon = new SqlConnection("data source=" + ServerDatabaseServerName + ";initial catalog=hubie_pos;user id=posnet;password=YOUR_PASSWORD");
				SqlCommand scom = new SqlCommand("sp_agentGetCatalog", scon);

				scom.CommandType = CommandType.StoredProcedure;
				scom.CommandTimeout = 60;
				
				scom.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = Unit;
				scom.Parameters.Add("@id", SqlDbType.Int).Value = id;
				scom.Parameters.Add("@vreme", SqlDbType.DateTime).Value = Last(id);
                scom.Parameters.Add("@fk_OrgJed", SqlDbType.Int).Value = fkOrgUnit;
				SqlDataAdapter sda = new SqlDataAdapter(scom);
				DataSet ds = new DataSet();
				
				sda.Fill(ds);
				

				if (ds.Tables.Count > 1) {
					DateTime dtLast = (DateTime)ds.Tables[0].Rows[0][0];

					string[] procs = ds.Tables[0].Rows[0][1].ToString().Split(';');

					// The header table plus one table per procedure must all be present. For
					// example, 3 procedures need at least 4 tables; with fewer, nothing runs and
					// ret stays 4.
					if (ds.Tables.Count > procs.Length) {
						SqlConnection rscon = new SqlConnection(LocalDatabaseConnectionString);
						SqlCommand rscom = rscon.CreateCommand();
				
						rscom.CommandType = CommandType.StoredProcedure;
						rscom.CommandTimeout = 60;

						try {
							rscon.Open();

							for (int i = 0; i < procs.Length; i++) {
								DataTable dt1 = ds.Tables[i + 1];

								if (dt1.Rows.Count > 0) {
									rscom.CommandText = procs[i];
									rscom.Parameters.Clear();
								
									foreach (DataColumn dc in dt1.Columns)
										rscom.Parameters.Add(dc.ColumnName, dc.DataType);

									rscom.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
									
									foreach (DataRow dr in dt1.Rows) {
										for (int j = 0; j < dt1.Columns.Count; j++)
											rscom.Parameters[j].Value = dr[j];

										rscom.ExecuteNonQuery();

                                        // Local procedures here report failure with a positive
                                        // return value, not with 0 as the server procedures in
                                        // TaskMsList do.
                                        if ((int)rscom.Parameters["RETURN_VALUE"].Value > 0) 
                                        {
										    throw new Exception("[RETURN_VALUE]");
                                        }

									}
								}
							}

							Last2(id, dtLast);

							ret = 0;
						} catch (Exception e) {
                            Logger.Log.Warn(string.Format("Cannot perform TaskSMGet(). {0}", e.Message), e);
                            Logger.AgentLogDataBase("WARN","Cannot perform TaskSMGet().",e.Message);
						}
						if (rscon.State != ConnectionState.Closed) rscon.Close();
					}
				}
			} catch (Exception e) {
                Logger.Log.Warn(string.Format("Cannot perform TaskSMGet(). {0}", e.Message), e);
                Logger.AgentLogDataBase("WARN","Cannot perform TaskSMGet().",e.Message);
			}
			return ret;
		}

		/// <summary>
		/// Polls every 50 ms until an exception ends the loop; the abort raised by Stop also ends
		/// up in the catch below. error starts at 2 and keeps the last result for ids outside 1 to
		/// 9, so such a request reports the previous task's code.
		/// </summary>
		private void Worker() {
			try {
				int error = 2;
				while (true) {
					Thread.Sleep(50);

					Request request = Peek();
                    if (request != null) {
						switch (request.Id) {
							case 1:
							case 2:
							case 3:
							case 4:
								error = TaskSmGet(request.Id);
								break;
							case 5:
								error = TaskMsPtr(5, long.MaxValue);
								break;
							case 6:
								error = TaskMsPtr(6, long.MaxValue);
								break;
							case 7:
								error = TaskMsPtr(7, long.MaxValue);
								break;
							case 8:
								error = TaskMsList(8);
								break;
							case 9:
								// Id 9 runs the recent-record transfer and then the backup, but
								// only the backup's result is reported.
								TaskRecent(long.MaxValue);
								error = TaskBack();
								break;
						}
						lock (Events[0]) {
							Events[request.Id].Set();
						}
                        // Requests with an empty session get no reply packet; only their event is
                        // set.
                        if(request.Session != Guid.Empty) {
							server.Push(new Packet(request.Id, error, request.Session));
						}
					}
				}
			}
			catch (Exception e) {
                Logger.Log.Error("Exception has been caught while processing incoming Replicator requests.", e);
                Logger.AgentLogDataBase("ERROR","Exception has been caught while processing incoming Replicator requests.",e.Message);
			}
		}
	}
}
