/*
 * Supplies a counter of failed PIN checks kept in the database setting e.PIN.Count. The factory
 * returns the database-backed PinValidationCounter only when the connection's data source is
 * "(local)". Otherwise it returns a NullCounter that ignores every call. SetCount adds one per
 * qualifying error unless IsEmptyPin was set true, while ResetCount writes zero regardless of that
 * flag.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace ESIR_API.Hosts
{
    internal class NullCounter : IPinValidationCounter
    {
        bool emptyPin;

        public void SetCount(Errors error)
        {

        }

        public void ResetCount()
        {

        }

        public bool IsEmptyPin
        {
            set
            {
                this.emptyPin = value;
            }
        }
    }

    internal class PinValidationCounterFactory 
    {
        internal IPinValidationCounter Create(string connectionString)
        {
            SqlConnectionStringBuilder conStr = new SqlConnectionStringBuilder(connectionString);
            string ds = conStr.DataSource;

            //check is on localhost. If SQL on "local" machine execute normal counter
            if (ds.ToLower() == "(local)")
            {
                return new PinValidationCounter(connectionString);
            }
            else
            {
                return new NullCounter();
            }
        }
    }

    internal class PinValidationCounter : IPinValidationCounter
    {
        private const string key = "e.PIN.Count";

        private bool emptyPin;
        private DatabaseSystemConfigurationManager databaseSystemConfigurationManager; 
        internal PinValidationCounter(string connectionString)
        {
            this.databaseSystemConfigurationManager = new DatabaseSystemConfigurationManager(connectionString);

            Logger.Log.Info("IPinValidationCounter interface implemented: PinValidationCounter ===> connectionString = " + connectionString);
        }

        public void SetCount(Errors error)
        {
            // emptyPin defaults to false, so counting stays on until IsEmptyPin is set true.
            if (this.emptyPin)
            {
                return;
            }

            // Counts a PinValidation error, or a ServiceAuthentication error whose message
            // contains the text LpfrMessagesType.PinNotOk uses for code 2100. A null Message on
            // such an error throws.
            if (error.ErrorType == ErrorType.PinValidation ||
                (error.ErrorType == ErrorType.ServiceAuthentication && error.Message.Contains("PIN kod nije validan")))
            {
                // Read, add one, write back: for example, a stored 2 becomes 3.
                int pinCount = databaseSystemConfigurationManager.GetInt32(key);
                Logger.Log.Info("PinValidationCounter / SetCount method ===> get value e.PIN.Count = " + pinCount);

                pinCount++;
                databaseSystemConfigurationManager.SetInt32(key, pinCount);
                Logger.Log.Info("PinValidationCounter / SetCount method ===> set new value e.PIN.Count = " + pinCount);
            }
        }

        public void ResetCount()
        {
            databaseSystemConfigurationManager.SetInt32(key, 0);
        }

        public bool IsEmptyPin
        {
            set
            {
                this.emptyPin = value;
            }
        }
    }
}
