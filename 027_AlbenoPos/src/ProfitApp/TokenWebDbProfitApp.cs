/*
 * Stores and reads the ProfitApp token and its validity time as rows of a configuration table,
 * matched by name. Writes go through Setup.SetValueCustom, while reads and deletes run SQL text
 * through a helper built from the host connection's data source. The token is split into
 * 200-character chunks under numbered names and joined again on read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.ProfitApp
{
    class TokenWebDbProfitApp : ITokenWebDb
    {
        #region www SQL
        private const string TOKEN_VALID_FLAG = "ProfitApp.TokenValid";
        /// <summary>
        /// The trailing dot matters: "ProfitApp.TokenValid" does not contain "ProfitApp.Token.", so
        /// token reads and deletes never touch the validity row.
        /// </summary>
        private const string TOKEN_FLAG = "ProfitApp.Token.";
        private const string xSQL_SELECT_CORE = "select Vrednost from hubie_pos.dbo.pos_SistemskaKonfiguracija where Naziv like '%{0}%'";
        private const string xSQL_SELECT_ORDER = "order by Naziv";
        
        private const string xSQL_DELETE = "delete from hubie_pos.dbo.pos_SistemskaKonfiguracija where Naziv like '%{0}%'";
       
        #endregion
        private IVratiPodatakExecuteTextWebServiceGenerator sql;
        private Host host;
        internal TokenWebDbProfitApp(Host host)
        {
            this.host = host;

            var connection = new System.Data.SqlClient.SqlConnectionStringBuilder();
            connection.ConnectionString = host.ConnectionString;
            sql = new VratiPodatakExecuteTextSql(connection.DataSource);

            Logger.Log.InfoFormat("Init on TokenWebDbProfitApp");
        }

        public System.DateTime GetDateTimeTokenValid()
        {
            System.DateTime result;
            try
            {
                DataTable dt = sql.GetDataSetExeTextConnectionString(String.Format(xSQL_SELECT_CORE, TOKEN_VALID_FLAG), host.ConnectionString).Tables[0];
                // Only the first column of the first row is used; no row, or text that does not
                // parse as a date, lands in the catch and returns a fixed early fallback date.
                result = Convert.ToDateTime(dt.Rows[0][0].ToString());
                Logger.Log.InfoFormat("GetDateTimeTokenValid /TokenWebDbProfitApp/: {0}", result);
            }
            catch(Exception ex)
            {
                result = Convert.ToDateTime("01.01.1900");
                Logger.Log.Error(String.Format("ERROR on GetDateTimeTokenValid /TokenWebDbProfitApp/: {0}", result), ex);
            }

            return result;
        }

        public string GetStringToken()
        {
            string result = String.Empty;
            try
            {
                // Sorting by name restores chunk order, because zero-padded two-digit suffixes
                // sort by name the same as by number for chunks 1 to 99.
                var dt = sql.GetDataSetExeTextConnectionString(String.Format(xSQL_SELECT_CORE, TOKEN_FLAG) + " " + xSQL_SELECT_ORDER, host.ConnectionString).Tables[0];

                foreach (DataRow row in dt.Rows)
                {
                    result += row[0].ToString();
                }

                Logger.Log.InfoFormat("GetStringToken /TokenWebDbProfitApp/ {0}", String.IsNullOrEmpty(result) ? "EMPTY" : "OK");
            }
            catch (Exception ex)
            {
                // Any read error gives an empty token, the same as no stored token.
                result = String.Empty;
                Logger.Log.Error("ERROR on GetStringToken /TokenWebDbProfitApp/ {0}", ex);
            }

            return result;
        }

        public string ResetStringToken()
        {
            return ResetDB(String.Format(xSQL_DELETE, TOKEN_FLAG));
        }

        public string ResetDateTimeTokenValid()
        {
            return ResetDB(String.Format(xSQL_DELETE, TOKEN_VALID_FLAG));
        }

        private string ResetDB(string xSql)
        {
            // The delete runs outside the try, so its exceptions reach the caller; only a result
            // that will not convert to an integer is treated as an error.
            object queryResult = sql.VratiPodatakExecuteText(xSql);

            try
            {
                int result = Convert.ToInt32(queryResult);
                Logger.Log.InfoFormat("ResetDB /TokenWebDbProfitApp/ OK: {0}", result);
                return string.Empty;
            }
            catch(Exception ex)
            {
                Logger.Log.Error("ERROR on ResetDB /TokenWebDbProfitApp/ {0}", ex);
                Logger.Log.InfoFormat("ERROR on ResetDB /TokenWebDbProfitApp/ obj:{0}", queryResult);
                // Returns the query's own result text as the error; an empty string means success.
                return queryResult.ToString();
            }
        }

        public void SetDateTimeTokenValid(DateTime date)
        {
            Setup.SetValueCustom(TOKEN_VALID_FLAG, date.ToString("yyyy.MM.ddTHH:mm:ss"), 1);
        }

        public void SetStringToken(string token)
        {
            try
            {
                // Old chunks are deleted first so a shorter new token leaves no stale trailing
                // chunks, e.g. when going from three chunks to two.
                ResetStringToken();

                IEnumerable<string> chunks = SplitToken(token, 200);
                int chunkNo = 0;
                foreach (string chunk in chunks)
                {
                    chunkNo++;
                    // Chunk names are the prefix plus a two-digit number: ProfitApp.Token.01,
                    // ProfitApp.Token.02 and so on.
                    Setup.SetValueCustom(string.Format("{0}{1}", TOKEN_FLAG, chunkNo.ToString("D2")), chunk, 1);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("ERROR on SetStringToken /TokenWebDbProfitApp/ {0}", ex);
            }
        }

        private IEnumerable<string> SplitToken(string str, int chunkSize)
        {
            // The lookbehind with \G splits after every 200 characters, so a 450-character token
            // gives chunks of 200, 200 and 50; Singleline lets newlines count as characters.
            return new List<string>(Regex.Split(str, @"(?<=\G.{" + chunkSize + @"})", RegexOptions.Singleline));
        }
    }//class
}
