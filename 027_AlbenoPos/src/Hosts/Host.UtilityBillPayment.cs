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
  // Host's utility bill payment calls, apart from Host.Hub3SessionsAndLogs.cs: they take the payment session
  // (HUB3Session) and payer (UbpPayerHelper) of the bill payment screens, so they join the build with them.
  internal partial class Host
  {
    /// <summary>
    /// Inserts one row per non-void account of the session inside a single transaction; any failure
    /// rolls back every row and returns error 83, success returns null.
    /// </summary>
    public static Errors InsertSesijaNalog(int FkOrgJed, int PosNumber, HUB3Session sessionHub2DData, long idCashier, string connectionstring, Guid idSession)
    {
      var result = true;

      using (SqlConnection connection = new SqlConnection(connectionstring))
      {
        if (connection.State != ConnectionState.Open)
        {
          connection.Open();
        }

        // The command is built once and reused for every account, so parameters are added once and
        // only their values change per iteration.
        var command = new SqlCommand("sp_InsertSesijaNalog", connection) { CommandType = CommandType.StoredProcedure, CommandTimeout = 60 };
        using (var transaction = connection.BeginTransaction())
        {
          try
          {
            command.Transaction = transaction;
            command.Parameters.Add("@ID_Sesije", System.Data.SqlDbType.UniqueIdentifier);
            command.Parameters.Add("@fk_OrgJed", System.Data.SqlDbType.Int);
            command.Parameters.Add("@BrojKase", System.Data.SqlDbType.Int);
            command.Parameters.Add("@Zaglavlje", System.Data.SqlDbType.NVarChar);
            command.Parameters.Add("@Valuta", System.Data.SqlDbType.NVarChar);
            command.Parameters.Add("@Iznos", System.Data.SqlDbType.Decimal);
            command.Parameters.Add("@PlatiocImePrezime", System.Data.SqlDbType.NVarChar);
            command.Parameters.Add("@PlatiocUlicaBroj", System.Data.SqlDbType.NVarChar);
            command.Parameters.Add("@PlatiocPttMesto", System.Data.SqlDbType.NVarChar);
            command.Parameters.Add("@PrimalacNaziv", System.Data.SqlDbType.NVarChar);
            command.Parameters.Add("@PrimalacUlicaBroj", System.Data.SqlDbType.NVarChar);
            command.Parameters.Add("@PrimalacPttMesto", System.Data.SqlDbType.NVarChar);
            command.Parameters.Add("@PrimalacRacunIban", System.Data.SqlDbType.NVarChar);
            command.Parameters.Add("@PrimalacModel", System.Data.SqlDbType.NVarChar);
            command.Parameters.Add("@PrimalacPozivNaBroj", System.Data.SqlDbType.NVarChar);
            command.Parameters.Add("@PrimalacSifraNamene", System.Data.SqlDbType.NVarChar);
            command.Parameters.Add("@OpisPlacanja", System.Data.SqlDbType.NVarChar);
            command.Parameters.Add("@StatusObrade", System.Data.SqlDbType.SmallInt);
            command.Parameters.Add("@IznosNaknada", System.Data.SqlDbType.Decimal);
            command.Parameters.Add("@ZID", System.Data.SqlDbType.NVarChar);
            command.Parameters.Add("@korId", System.Data.SqlDbType.Int);
            command.Parameters.Add("@IdNalog", System.Data.SqlDbType.BigInt);
            command.Parameters.Add("@ID_SesijePrijavaRada", System.Data.SqlDbType.UniqueIdentifier);

            foreach (HUB3Account item in sessionHub2DData.HUB3AccountCollection)
            {
              if (item.HUB3AccountStatus != HUB3AccountStatus.Void)
              {
                // An empty session id is sent as NULL so the procedure creates the session; the id
                // it returns is then stored on the session for the remaining accounts.
                command.Parameters["@ID_Sesije"].Value = sessionHub2DData.IdSession == Guid.Empty ? Convert.DBNull : (object)sessionHub2DData.IdSession;
                command.Parameters["@fk_OrgJed"].Value = FkOrgJed;
                command.Parameters["@BrojKase"].Value = PosNumber;
                command.Parameters["@Zaglavlje"].Value = item.HUB3Data.ZAGLAVLJE;
                command.Parameters["@Valuta"].Value = item.HUB3Data.VALUTA;
                command.Parameters["@Iznos"].Value = item.HUB3Data.IZNOS_DECIMAL;
                command.Parameters["@PlatiocImePrezime"].Value = item.HUB3Data.IME_i_PREZIME_PLATILAC;
                command.Parameters["@PlatiocUlicaBroj"].Value = item.HUB3Data.ULICA_I_BROJ_PLATILAC;
                command.Parameters["@PlatiocPttMesto"].Value = item.HUB3Data.PTT_I_MESTO_PLATILAC;
                command.Parameters["@PrimalacNaziv"].Value = item.HUB3Data.NAZIV_PRIMALAC;
                command.Parameters["@PrimalacUlicaBroj"].Value = item.HUB3Data.ULICA_I_BROJ_PRIMALAC;
                command.Parameters["@PrimalacPttMesto"].Value = item.HUB3Data.PTT_I_MESTO_PRIMALAC;
                command.Parameters["@PrimalacRacunIban"].Value = item.HUB3Data.RACUN_ILI_IBAN_PRIMALAC;
                command.Parameters["@PrimalacModel"].Value = item.HUB3Data.MODEL_PRIMALAC;
                command.Parameters["@PrimalacPozivNaBroj"].Value = item.HUB3Data.POZIV_NA_BROJ_PRIMALAC;
                command.Parameters["@PrimalacSifraNamene"].Value = item.HUB3Data.SIFRA_NAMJENE_PRIMALAC;
                command.Parameters["@OpisPlacanja"].Value = item.HUB3Data.OPIS_PLACANJA_PRIMALAC;
                // Validated accounts are stored with status 2, every other non-void status with 1.
                command.Parameters["@StatusObrade"].Value = item.HUB3AccountStatus == HUB3AccountStatus.ValidatedOk ? 2 : 1;
                command.Parameters["@IznosNaknada"].Value = item.Hub3AccountReceived.AmountReimbursementCash;
                command.Parameters["@ZID"].Value = sessionHub2DData.ZID.ZID;
                command.Parameters["@korId"].Value = idCashier;
                command.Parameters["@IdNalog"].Value = item.HeaderId;
                command.Parameters["@ID_SesijePrijavaRada"].Value = idSession;

                // This parameter is added again on every loop pass, so a session with two or more
                // non-void accounts adds a second parameter with the same name.
                command.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;
                var dataAdapter = new System.Data.SqlClient.SqlDataAdapter(command);
                var dataSetIdSesijaHeaderId = new DataSet();
                dataAdapter.Fill(dataSetIdSesijaHeaderId);
                // The first result row must hold the session id as a Guid in column 0 and the
                // header id as a long in column 1; any other shape throws and rolls back the whole
                // batch.
                var r_idSession = (Guid)dataSetIdSesijaHeaderId.Tables[0].Rows[0][0];
                var r_idHeader = (long)dataSetIdSesijaHeaderId.Tables[0].Rows[0][1];
                // Only the first inserted account assigns the session id, so all later rows share
                // it.
                if (sessionHub2DData.IdSession == Guid.Empty)
                {
                  sessionHub2DData.SetterID(r_idSession);
                }

                sessionHub2DData.HUB3AccountCollection.HeaderIdSetter(r_idHeader, item);
              }
            }
          }
          catch (Exception ex)
          {
            result = false;
            Logger.Log.Error("sp_InsertSesijaNalog", ex);
          }
          finally
          {

            // Commit and rollback are decided in finally from the flag, so an exception logged in
            // catch always leads to a rollback.
            if (result)
            {
              transaction.Commit();

            }
            else
            {
              transaction.Rollback();
            }
          }
        }
      }
      if (!result)
      {
        return new Errors(83);
      }
      else
      {
        return null;
      }
    }
    /// <summary>
    /// Returns null when the call fails or Prepare rejects the data set.
    /// </summary>
    public UbpPayerHelper GetUbpPayerHelper(PayeePaymentSlipBarCodeType PayeePaymentSlipBarCodeType)
    {
      using (var connection = new SqlConnection(connectionString))
      {
        if (connection.State != ConnectionState.Open)
        {
          connection.Open();
        }
        var command = new SqlCommand("sp_VratiPodaciUplatiocaUBP", connection)
        { CommandType = CommandType.StoredProcedure, CommandTimeout = 60 };

        try
        {
          command.Parameters.Add("@FK_STATICNASTAVKA", System.Data.SqlDbType.Int);
          command.Parameters["@FK_STATICNASTAVKA"].Value = (int)PayeePaymentSlipBarCodeType;

          command.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

          var dataAdapter = new System.Data.SqlClient.SqlDataAdapter(command);
          var dataSet = new DataSet();
          dataAdapter.Fill(dataSet);

          UbpPayerHelper ret = new UbpPayerHelper();
          Boolean isSuccessful = ret.Prepare(dataSet);
          if (!isSuccessful)
          {
            return null;
          }

          return ret;
        }
        catch (Exception ex)
        {
          Logger.Log.Error("sp_VratiPodaciUplatiocaUBP", ex);
          return null;
        }
      }
    }

    /// <summary>
    /// Stamps the session with the time taken from the server working hour rather than the local
    /// clock.
    /// </summary>
    public static Errors UpdateSesijaNalogDatumIns(Guid idSession, string connectionstring)
    {
      using (SqlConnection connection = new SqlConnection(connectionstring))
      {
        if (connection.State != ConnectionState.Open)
        {
          connection.Open();
        }

        var command = new SqlCommand("sp_UpdateSesijaNalogDatumIns", connection) { CommandType = CommandType.StoredProcedure, CommandTimeout = 60 };

        try
        {
          command.Parameters.Add("@ID_Sesije", System.Data.SqlDbType.UniqueIdentifier);
          command.Parameters.Add("@Datum", System.Data.SqlDbType.DateTime);

          command.Parameters["@ID_Sesije"].Value = idSession;
          command.Parameters["@Datum"].Value = UBP.GetDateTimeFromServerWorkingHour();

          command.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;
          command.ExecuteNonQuery();

          return null;
        }
        catch (Exception ex)
        {
          Logger.Log.Error("sp_UpdateSesijaNalogDatumIns", ex);
          return new Errors(ex.Message);
        }
      }

    }
  }
}
