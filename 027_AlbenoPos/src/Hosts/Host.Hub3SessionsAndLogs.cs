/*
 * Wraps SQL Server stored-procedure calls that update session orders, read session sequence
 * numbers, look up a ZID, log input timings and timeline events, and look up a worker by card
 * data. Each method opens its own SqlConnection in a using block, so calls share no connection;
 * the instance methods also read the host's register number, user, session and configuration.
 * Failures are logged, or turned into Errors objects or default results, instead of being thrown.
 * The exception is the methods that open the connection before their try block: a failed open
 * reaches their caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Xml.Serialization;
using Albeno.Fiscal.Hubie;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.Properties;
using Albeno.Pos.SCO;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using log4net;

namespace Albeno.Pos.Hosts
{
  internal partial class Host
  {

    /// <summary>
    /// Sends the session, order, ZID, cashier, status, referent marker and loyalty card to
    /// sp_UpdateSesijaNalog and returns null on success. An exception from the command is logged
    /// and returned as an Errors carrying its message.
    /// </summary>
    public static Errors UpdateSesijaNalog(Guid idSession, long idNalog, int status, string zid, long idCashier, string connectionstring, string referentMarker, string loyaltyCard)
    {
      using (SqlConnection connection = new SqlConnection(connectionstring))
      {
        if (connection.State != ConnectionState.Open)
        {
          connection.Open();
        }

        // The 60-second timeout applies to this call; a slower call throws and ends in the catch.
        var command = new SqlCommand("sp_UpdateSesijaNalog", connection)
        { CommandType = CommandType.StoredProcedure, CommandTimeout = 60 };

        try
        {
          command.Parameters.Add("@ID_Sesije", System.Data.SqlDbType.UniqueIdentifier);
          command.Parameters.Add("@IdNalog", System.Data.SqlDbType.BigInt);
          command.Parameters.Add("@ZID", System.Data.SqlDbType.NVarChar);
          command.Parameters.Add("@korId", System.Data.SqlDbType.Int);
          command.Parameters.Add("@Status", System.Data.SqlDbType.SmallInt);
          command.Parameters.Add("@ReferentnaOznaka", System.Data.SqlDbType.NVarChar);
          command.Parameters.Add("@LoyaltyKartica", System.Data.SqlDbType.VarChar, 30);

          command.Parameters["@ID_Sesije"].Value = idSession;
          command.Parameters["@IdNalog"].Value = idNalog;
          command.Parameters["@ZID"].Value = zid;
          command.Parameters["@korId"].Value = idCashier;
          command.Parameters["@Status"].Value = status;
          command.Parameters["@ReferentnaOznaka"].Value = referentMarker;
          command.Parameters["@LoyaltyKartica"].Value = loyaltyCard;


          command.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

          command.ExecuteNonQuery();

          return null;
        }
        catch (Exception ex)
        {
          Logger.Log.Error("sp_UpdateSesijaNalog", ex);

          return new Errors(ex.Message);
        }
      }

    }

    /// <summary>
    /// Returns the session sequence number from the first column of the first row that
    /// sp_GetRedniBrojSesije yields. No rows, a value of another type or a database error are all
    /// logged and yield 0, so callers cannot tell a real 0 from a failure.
    /// </summary>
    public static int GetRedniBrojSesije(Guid idSession, string connectionstring)
    {
      var result = 0;
      using (var connection = new SqlConnection(connectionstring))
      {
        if (connection.State != ConnectionState.Open)
        {
          connection.Open();
        }
        var command = new SqlCommand("sp_GetRedniBrojSesije", connection) { CommandType = CommandType.StoredProcedure, CommandTimeout = 60 };

        try
        {
          command.Parameters.Add("@ID_Sesije", System.Data.SqlDbType.UniqueIdentifier);
          command.Parameters["@ID_Sesije"].Value = idSession;
          command.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

          var dataAdapter = new System.Data.SqlClient.SqlDataAdapter(command);
          var dataSet = new DataSet();
          dataAdapter.Fill(dataSet);
          // This is an unboxing cast, so the column must hold a SQL int; a bigint or smallint
          // value throws InvalidCastException and the method returns 0.
          result = (int)dataSet.Tables[0].Rows[0][0];
        }
        catch (Exception ex)
        {
          result = 0;
          Logger.Log.Error("sp_GetRedniBrojSesije", ex);
        }
      }
      return result;
    }

    /// <summary>
    /// Looks up a ZID for this register and the user's sector and maps the first six columns of the
    /// first row, as strings, into a HUB3ZID. On any error, including an empty result, it logs and
    /// returns a default HUB3ZID instead of null.
    /// </summary>
    public HUB3ZID GetZID(string zid, string connectionstring)
    {
      var dataSet = new DataSet();
      HUB3ZID hub3Zid = null;
      using (var connection = new SqlConnection(connectionstring))
      {
        if (connection.State != ConnectionState.Open)
        {
          connection.Open();
        }
        var command = new SqlCommand("sp_GetZID", connection) { CommandType = CommandType.StoredProcedure, CommandTimeout = 60 };

        try
        {
          command.Parameters.Add("@ZID", System.Data.SqlDbType.NVarChar);
          command.Parameters["@ZID"].Value = zid;
          command.Parameters.Add("@BrojKase", System.Data.SqlDbType.Int);
          // PosNumber and the sector id come from this Host instance, which is why the method is
          // not static.
          command.Parameters["@BrojKase"].Value = PosNumber;
          command.Parameters.Add("@SifraOJ", System.Data.SqlDbType.Int);
          command.Parameters["@SifraOJ"].Value = User.Point.Sector.Id;
          command.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

          var dataAdapter = new System.Data.SqlClient.SqlDataAdapter(command);
          dataAdapter.Fill(dataSet);
          var row = dataSet.Tables[0].Rows[0];
          // Columns are read by position, so the procedure's column order must match the
          // constructor's argument order. A DBNull column becomes an empty string through
          // ToString.
          hub3Zid = new HUB3ZID(row[0].ToString(), row[1].ToString(), row[2].ToString(), row[3].ToString(), row[4].ToString(), row[5].ToString());
        }
        catch (Exception ex)
        {
          Logger.Log.Error("sp_GetZID", ex);
          return new HUB3ZID();
        }
      }
      return hub3Zid;
    }

    /// <summary>
    /// Records how long one input took, from dateStart to dateStop, together with the typed buffer,
    /// cashier, register and unit. Returns null on success or an Errors with the exception message.
    /// </summary>
    public static Errors InsertInputTimeSpan(string buffer, DateTime dateStart, DateTime dateStop, PromptSpanLogType tip, int user, string connectionString, long fkOrgJed, int brKasa)
    {
      using (var connection = new SqlConnection(connectionString))
      {
        if (connection.State != ConnectionState.Open)
        {
          connection.Open();
        }
        var command = new SqlCommand("sp_InsertInputTimeSpan", connection) { CommandType = CommandType.StoredProcedure, CommandTimeout = 60 };

        try
        {
          command.Parameters.Add("@Fk_Kasir", System.Data.SqlDbType.Int);
          command.Parameters.Add("@BrojKase", System.Data.SqlDbType.Int);
          command.Parameters.Add("@Fk_OrgJed", System.Data.SqlDbType.Int);
          command.Parameters.Add("@Podatak", System.Data.SqlDbType.NVarChar, 100);
          command.Parameters.Add("@PocetakUpisa", System.Data.SqlDbType.DateTime);
          command.Parameters.Add("@ZavrsetakUpisa", System.Data.SqlDbType.DateTime);
          command.Parameters.Add("@TipLoga", System.Data.SqlDbType.SmallInt);
          command.Parameters["@Fk_Kasir"].Value = user;
          command.Parameters["@BrojKase"].Value = brKasa;
          command.Parameters["@Fk_OrgJed"].Value = fkOrgJed;
          command.Parameters["@Podatak"].Value = buffer;
          command.Parameters["@PocetakUpisa"].Value = dateStart;
          command.Parameters["@ZavrsetakUpisa"].Value = dateStop;
          // The enum is cast to short to match the SmallInt parameter.
          command.Parameters["@TipLoga"].Value = (short)tip;

          command.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;
          command.ExecuteNonQuery();

          return null;
        }
        catch (Exception ex)
        {
          Logger.Log.Error("sp_InsertInputTimeSpan", ex);
          return new Errors(ex.Message);
        }
      }
    }

    /// <summary>
    /// Looks up a worker by card data through sp_GetSetRadnikPodatak against the hubie catalog on
    /// the configured server instance, and fills internalCardInfo on success. Returns null when the
    /// procedure returns 0 and yields a row; otherwise the Errors is also stored in
    /// internalCardInfo.ERROR and then returned.
    /// </summary>
    public Errors GetSetRadnikPodatak(string buffer, int userBuyer, InternalCard internalCardInfo)
    {
      var sqlString = "data source=" + posConfiguration.Server.InstanceName + ";initial catalog=hubie;user id=<user>;password=<password>";
      // Errors(0) is the working result: Ptr takes the procedure's return value, or 719 for an
      // empty result, and Message takes any exception text.
      var ret = new Errors(0);
      using (var connection = new SqlConnection(sqlString))
      {
        try
        {
          if (connection.State != ConnectionState.Open)
          {
            // The open happens inside the try here, so a connection failure is reported through
            // the Errors instead of thrown.
            connection.Open();
          }

          var command =
            new SqlCommand("sp_GetSetRadnikPodatak", connection) { CommandType = CommandType.StoredProcedure, CommandTimeout = 60 };

          command.Parameters.Add("@sifra_preduzeca", System.Data.SqlDbType.Int).Value = User.Point.Sector.Unit.Ptr;
          command.Parameters.Add("@jezik_id", System.Data.SqlDbType.Int).Value = User.Point.Sector.Unit.Lang;
          command.Parameters.Add("@Podatak", System.Data.SqlDbType.NVarChar, 255).Value = buffer;
          command.Parameters.Add("@Fk_St_17", System.Data.SqlDbType.Int).Value = 5213;
          // A userBuyer of 0 or less is sent as NULL.
          command.Parameters.Add("@Fk_Radnik", System.Data.SqlDbType.Int).Value = userBuyer > 0 ? userBuyer : (object)Convert.DBNull;
          command.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.BigInt).Direction = System.Data.ParameterDirection.ReturnValue;

          var dataAdapter = new System.Data.SqlClient.SqlDataAdapter(command);
          var dataSet = new DataSet();
          dataAdapter.Fill(dataSet);

          // The return value is available only after Fill has consumed the result set, so it is
          // read afterwards.
          ret.Ptr = int.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
          if (ret.Ptr == 0)
          {
            if (dataSet.Tables[0].Rows.Count > 0)
            {
              // Example: a return value of 0 with a row whose Pk_Id is 42 gives PTR 42, VALID true
              // and a null result. A Pk_Id of 0 still returns null, but the card is marked not
              // valid.
              var ptr = Converter.Convert2Int(dataSet.Tables[0].Rows[0]["Pk_Id"]);
              internalCardInfo.PTR = ptr;
              internalCardInfo.ID = Converter.Convert2Int(dataSet.Tables[0].Rows[0]["Fk_Radnik_Baza"]);
              internalCardInfo.CARDTAG_ID = dataSet.Tables[0].Rows[0]["Podatak_Baza"].ToString();
              internalCardInfo.CODE_ID = dataSet.Tables[0].Rows[0]["SAP_sifra"].ToString();
              internalCardInfo.DATA_INFO = dataSet.Tables[0].Rows[0]["ImePrezime"].ToString();
              internalCardInfo.VALID = ptr > 0;
              return null;
            }
            else
            {
              // A successful call that matches no row is turned into code 719.
              ret.Ptr = 719;
            }
          }
        }
        catch (Exception ex)
        {
          // Ptr keeps the value it held when the exception occurred, which is 0 if the procedure
          // never returned.
          ret.Message = ex.Message;
        }
      }

      internalCardInfo.ERROR = ret;

      return ret;
    }


    /// <summary>
    /// Writes one timeline event for the current session through sp_InsertLogPosTimeline, using the
    /// host's own connection string. Returns null when the procedure returns 0; any other return
    /// value becomes Ptr 2, and an exception leaves Ptr 0 with its message.
    /// </summary>
    public Errors LogPosTimeline(short logType, string buffer, string event_Action, string receipt_No, DateTime event_DateTime, string input, decimal? count, short flag)
    {
      var ret = new Errors(0);
      using (var connection = new SqlConnection(connectionString))
      {
        try
        {
          if (connection.State != ConnectionState.Open)
          {
            connection.Open();
          }

          var command = new SqlCommand("sp_InsertLogPosTimeline", connection)
          { CommandType = CommandType.StoredProcedure, CommandTimeout = 60 };

          command.Parameters.Add("@logType", System.Data.SqlDbType.SmallInt).Value = logType;
          command.Parameters.Add("@Description", System.Data.SqlDbType.NVarChar, 500).Value = buffer;
          command.Parameters.Add("@Event_Action", System.Data.SqlDbType.NVarChar, 100).Value = event_Action;
          // A receipt number that is empty or "0", an empty input, a null count and a negative
          // flag such as -1 are each stored as NULL instead of a value.
          command.Parameters.Add("@Receipt_No", System.Data.SqlDbType.BigInt, 500).Value = receipt_No == "0" || receipt_No == string.Empty ? Convert.DBNull : (object)receipt_No;
          command.Parameters.Add("@Event_DateTime", System.Data.SqlDbType.DateTime).Value = event_DateTime;
          command.Parameters.Add("@Input", System.Data.SqlDbType.NVarChar, 50).Value = string.IsNullOrEmpty(input) ? Convert.DBNull : (object)input;
          command.Parameters.Add("@Count", System.Data.SqlDbType.Decimal).Value = count.HasValue ? (object)count.Value : Convert.DBNull;
          command.Parameters.Add("@Flag", System.Data.SqlDbType.SmallInt).Value = flag < 0 ? Convert.DBNull : (object)flag;
          // The session Ptr and Id tie the event to the logged-in session, so User.Session must be
          // set before this call.
          command.Parameters.Add("@Fk_PrijavaRada", System.Data.SqlDbType.BigInt).Value = User.Session.Ptr;
          command.Parameters.Add("@ID_Sesije", System.Data.SqlDbType.UniqueIdentifier).Value = User.Session.Id;
          command.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.BigInt).Direction = System.Data.ParameterDirection.ReturnValue;

          command.ExecuteNonQuery();
          ret.Ptr = int.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
          if (ret.Ptr == 0)
          {
            return null;
          }

          ret.Ptr = 2;
        }
        catch (Exception ex)
        {
          ret.Message = ex.Message;
        }
      }

      return ret;
    }
  }
}
