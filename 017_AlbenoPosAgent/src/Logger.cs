using log4net;

namespace Albeno.Pos.Agent
{
    class Logger
    {
        public static ILog Log
        {
            get
            {
                return LogManager.GetLogger("Albeno.Pos.Agent");
            }
        }

        /// <summary>
        /// Inserting data into Agent_Log table.
        /// </summary>
        /// <param name="errorLevel">INFO, DEBUG, ERROR, or others</param>
        /// <param name="header">Start, Named Pipe Error, Alarm, Altinn...</param>
        /// <param name="errorMessage">Message string, trim to 1000 characters max</param>
        public static int AgentLogDataBase(string errorLevel, string header, string errorMessage)
        {
            // Returns the procedure's return value, or -2 when the call or the cast fails, since
            // the catch swallows every exception.
            int id = 0;
            try
            {
                const string sp = "sp_insertAgentLog";
                object[,] parameters = new object[,]
                    {
                        {
                            "@ErrorLevel", errorLevel
                        },
                        {
                            "@Header", header
                        },
                        {
                            "@ErrorMessage", errorMessage.Length > 1000 ? errorMessage.Substring(0, 1000) : errorMessage
                        }
                    };
                id = (int)Sql.GetRetVal(sp, parameters);

            }
            catch
            {
                id = -2;
            }
            return id;
        }
    }
}
