using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Albeno.Pos.Configuration;
using Albeno.Pos.Discounts;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Hosts
{
    // Host's best-before discounts of scales items, apart from Host.DraftHeaderAndPayments.cs: they fill the items of the
    // discount dialog (ItemBasic, UI/Forms/Discount.cs), so they join the build with it.
    partial class Host
    {
        /// <summary>
        /// Fills the given list with discounted short-dated weighed items for this unit and sector.
        /// It returns null on success; otherwise it returns Errors, either the procedure's non-zero
        /// code, 854 when no rows came back, or the exception message.
        /// </summary>
        public Errors DiscountBestBeforeScalesItems(string items, List<DiscountBestBeforeScalesItem> DiscountBestBeforeScalesItems, List<ItemBasic> itemBasic)
        {
            Errors errors = new Errors(0);

            try
            {
                if (connection == null)
                    connection = new SqlConnection(connectionString);
                if (connection.State != ConnectionState.Open)
                    connection.Open();

                SqlCommand command = new SqlCommand("sp_PosGetArtikalIstekRokaRinfuz", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;

                command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = this.User.Point.Sector.Unit.Ptr;
                command.Parameters.Add("@Fk_OrgJedinica", SqlDbType.Int).Value = this.User.Point.Sector.Ptr;
                // The items string must fit in VarChar(4000); longer input is cut off or rejected
                // by SqlClient.
                command.Parameters.Add("@items", SqlDbType.VarChar, 4000).Value = items;


                command.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                // The list is cleared before the query, so on any error the caller is left with an
                // empty or partly filled list.
                DiscountBestBeforeScalesItems.Clear();
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet dataSet = new DataSet();
                adapter.Fill(dataSet);
                errors.Ptr = int.Parse(command.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        int Pk_Id;
                        int Fk_Artikal;
                        DateTime DatumIstekaRoka;
                        DateTime DatumPopustVaziOd;
                        DateTime DatumPopustVaziDo;
                        decimal ProcenatPopusta;
                        ItemBasic itemOrigin;
                        decimal priceOrigin;
                        decimal countOrigin;

                        foreach (DataRow d in dataSet.Tables[0].Rows)
                        {
                            Pk_Id = Albeno.Pos.SCO.Converter.Convert2Int(d["Pk_Id"]);
                            Fk_Artikal = Albeno.Pos.SCO.Converter.Convert2Int(d["Fk_Artikal"]);
                            DatumIstekaRoka = Albeno.Pos.SCO.Converter.Convert2Datum(d["DatumIstekaRoka"]);
                            DatumPopustVaziOd = Albeno.Pos.SCO.Converter.Convert2Datum(d["DatumPopustVaziOd"]);
                            DatumPopustVaziDo = Albeno.Pos.SCO.Converter.Convert2Datum(d["DatumPopustVaziDo"]);
                            ProcenatPopusta = Albeno.Pos.SCO.Converter.Convert2Decimal(d["ProcenatPopusta"]);

                            itemOrigin = itemBasic.Find(x => x.Ptr == Fk_Artikal);
                            // An article that is not in itemBasic leaves itemOrigin null; the
                            // exception is caught and the price falls back to 0, and the count
                            // below does the same.
                            try
                            {
                                priceOrigin = itemOrigin.Price;
                            }
                            catch
                            {
                                priceOrigin = 0;
                            }
                            try
                            {
                                countOrigin = itemOrigin.Count;
                            }
                            catch
                            {
                                countOrigin = 0;
                            }
                            DiscountBestBeforeScalesItems.Add(new DiscountBestBeforeScalesItem(Pk_Id, Fk_Artikal, DatumIstekaRoka, DatumPopustVaziOd, DatumPopustVaziDo, ProcenatPopusta,priceOrigin,countOrigin));
                        }
                        // Stop is called on both the success path and the error path; the early
                        // return skips the shared call further down.
                        Stop();
                        return null;
                    }
                    else
                        errors = new Errors(854);
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept, so errors.Ptr still holds either 0 or the procedure
                // code that was set before the failure.
                errors.Message = ex.Message;
            }
            Stop();
            return errors;
        }

    }
}
