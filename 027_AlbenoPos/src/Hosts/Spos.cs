/*
 * Works against the hubie database on a given data source through two stored procedures. The
 * constructor builds the connection string once. One Basket overload closes a document by the
 * basket's Ptr; the other loads a document by unit, sector and basket number into the basket. Both
 * return null on success and an Errors carrying the exception message on failure.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Albeno.Pos.Devices;

namespace Albeno.Pos.Hosts
  {
  class Spos
    {
    #region private string _Point
    private string _Point;
    #endregion private string _Point


    #region public int Sector
    public int Sector;
    #endregion public int Sector


    #region public Errors Basket(BasketSpos basket)
    public Errors Basket(BasketSpos basket)
      {
      try
        {
        SqlConnection connection=new SqlConnection(_Point);
        SqlCommand command=new SqlCommand("sp_sposKrajDokument",connection);
        command.CommandType=CommandType.StoredProcedure;
        command.CommandTimeout=60;
        command.Parameters.Add("@fk_Dokument",SqlDbType.Int).Value=basket.Ptr;
        SqlDataAdapter adapter=new SqlDataAdapter(command);
        DataSet set=new DataSet();
        // Fill opens and closes the connection itself. The returned data set is discarded; only
        // success or an exception matters here.
        adapter.Fill(set);
        return null;
        }
      catch(Exception exception)
        {
        return new Errors(exception.Message);
        }
      }


    public Errors Basket(BasketSpos basket, int unit, int sector)
      {
      Errors result=new Errors(149);
      try
        {
        SqlConnection connection=new SqlConnection(_Point);

        SqlCommand command=new SqlCommand("sp_sposGetDokument",connection);
        command.CommandType=CommandType.StoredProcedure;
        // Five minutes, or 300 seconds, against one minute for closing a document.
        command.CommandTimeout=5*60;
        command.Parameters.Add("@sifra_preduzeca",SqlDbType.Int).Value=unit;
        command.Parameters.Add("@sifraOrgJed",SqlDbType.Int).Value=sector;
        command.Parameters.Add("@brojDokumenta",SqlDbType.BigInt).Value=basket.Number;
        SqlDataAdapter adapter=new SqlDataAdapter(command);
        DataSet set=new DataSet();
        adapter.Fill(set);
        // Items are cleared only after the query succeeds. If a parse below throws, the basket
        // keeps the header fields set so far and an Errors is returned.
        basket.Items.Clear();
        // Table 0 row 0 is the header, with columns 0 to 9 in fixed order: total, date, partner
        // ptr and name, card ptr, id and name, document Ptr, buffer and paid-partner flag. The
        // date and the flag are cast directly, so a DBNull in either throws.
        basket.Total=Fiscals.CountSafe(decimal.Parse(set.Tables[0].Rows[0][0].ToString()));
        basket.Date=(DateTime)set.Tables[0].Rows[0][1];
        basket.PartnerPtr=int.Parse(set.Tables[0].Rows[0][2].ToString());
        basket.Partner=set.Tables[0].Rows[0][3].ToString().Trim();
        basket.CardPtr=int.Parse(set.Tables[0].Rows[0][4].ToString());
        basket.CardId=set.Tables[0].Rows[0][5].ToString().Trim();
        basket.Card=set.Tables[0].Rows[0][6].ToString().Trim();
        basket.Ptr=long.Parse(set.Tables[0].Rows[0][7].ToString());
        basket.Buffer=set.Tables[0].Rows[0][8].ToString().Trim();
        basket.PaidPartner=(bool)set.Tables[0].Rows[0][9];
        decimal price;
        BasketSpos.Item item;
        foreach(DataRow row in set.Tables[1].Rows)
          {
          price=Fiscals.CountSafe(decimal.Parse(row[1].ToString()));
          // Table 1 holds one row per item. Columns 2 to 4 are rounded to two places with banker's
          // rounding, so 1.125 becomes 1.12 and 1.135 becomes 1.14.
          item=new BasketSpos.Item(int.Parse(row[0].ToString()),price,decimal.Round(decimal.Parse(row[2].ToString()),2),decimal.Round(decimal.Parse(row[3].ToString()),2),decimal.Round(decimal.Parse(row[4].ToString()),2),int.Parse(row[5].ToString()),int.Parse(row[6].ToString()));

          item.TagInsert1=decimal.Parse(row[7].ToString()); //Datum isporuke
          item.TagInsert2=decimal.Parse(row[8].ToString()); //Datum plaćanja
          basket.Items.Add(item);
          }
        result=null;
        }
      catch(Exception exception)
        {
        result=new Errors(exception.Message);
        }
      return result;
      }
    #endregion public Errors Basket(BasketSpos basket)


    #region public Spos(string point)
    public Spos(string point)
      {
      // The point string is inserted as the data source, with catalog hubie and a fixed login.
      _Point="data source="+point+";initial catalog=hubie;user id=posnet;password=<password>";
      }
    #endregion public Spos(string point)


    #region public string Point
    public string Point
      {
      get 
        {
        return _Point;
        }
      }
    #endregion public string Point
    }
  }
