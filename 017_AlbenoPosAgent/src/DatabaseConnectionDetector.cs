/*
 * Polls a SQL Server connection string until a connection opens, then raises DatabaseReady once.
 * Detect runs one check right away on the caller's thread and starts the timer only if that check
 * fails. Timer ticks call Check on a pool thread. The lock and the started flag keep the event
 * from firing more than once, even when ticks overlap. The timer stops after the first success.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Timers;

namespace Albeno.Pos.Agent
{
    public class DatabaseConnectionDetector
    {
        private readonly string connectionString;
        private readonly System.Timers.Timer timer;
        private readonly object lockObject = new object();
        private bool started;

        public DatabaseConnectionDetector(string connectionString)
        {
            this.connectionString = connectionString;
            // The setting is in seconds and the timer takes milliseconds, so "30" gives a 30000 ms
            // interval.
            this.timer = new System.Timers.Timer(1000 * Convert.ToDouble(ConfigurationManager.AppSettings["Start.Database.CheckPeriod"]));
            this.timer.Elapsed += Check;
        }

        private void Check(object sender, ElapsedEventArgs e)
        {
            Logger.Log.Info("Checking database.");
            lock (this.lockObject)
            {
                // Testing started first means a tick that was already queued when the first
                // success happened skips opening a connection.
                if (!this.started && this.CheckDatabase())
                {
                    Logger.Log.Info("Database has ben found. Triggering DatabaseReady event.");
                    this.OnDatabaseReady();
                    // The flag is set only after every handler has returned, while the lock is
                    // still held.
                    this.started = true;
                    this.timer.Stop();
                }
            }
        }

        private bool CheckDatabase()
        {
            SqlConnection connection = new SqlConnection(this.connectionString);
            try
            {
                connection.Open();
            }
            catch (SqlException)
            {
                // Only SqlException counts as "not ready yet"; any other exception propagates out
                // of Check.
                return false;
            }
            if (connection.State == ConnectionState.Open)
            {
                connection.Close();
            }
            return true;
        }

        public event EventHandler DatabaseReady;

        public void OnDatabaseReady()
        {
            if (DatabaseReady != null)
            {
                DatabaseReady(this, EventArgs.Empty);
            }
        }

        public void Detect()
        {
            this.Check(null, null);
            if (!this.started)
            {
                this.timer.Start();
            }
        }
    }
}
