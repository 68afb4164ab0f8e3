/*
 * ADO.NET helpers for SQL Server. One runs a text command into a DataTable, one calls a stored
 * procedure with name/value pairs into a DataSet, and two static helpers copy or trim DataView
 * rows. Each call opens and disposes its own connection, so an instance holds only the connection
 * string. Sql and SaveFilePdf use the stored procedure path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace VR_API.DATA
{
    public class DataObjects
    {
        //sql

        private string connectionString = "data source=.;initial catalog=hubie_pos;user id=sa;password=password";


        /// <summary>
        /// The string passed in replaces the field's initial value without any check.
        /// </summary>
        public DataObjects(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Column names come from the reader. Any failure returns an empty table and discards rows
        /// already read.
        /// </summary>
        public DataTable VratiTableExecuteText_Kolone(string ExecuteText)
        {
            SqlDataReader citac;
            DataTable table = new DataTable();
            int fieldCount = -1;

            SqlConnection conn = new SqlConnection();
            try
            {
                conn.ConnectionString = connectionString;

                using (SqlCommand cmd = new SqlCommand(ExecuteText, conn))
                {

                    cmd.CommandType = CommandType.Text;
                    // The timeout is set just below the largest int, so the command has in effect
                    // no time limit.
                    cmd.CommandTimeout = Int32.MaxValue - 1;
                            
                    if (conn.State != ConnectionState.Open)
                        conn.Open();
                    citac = cmd.ExecuteReader();

                    fieldCount = citac.FieldCount;

                    for (int i = 0; i < fieldCount; i++)
                    {
                        table.Columns.Add(citac.GetName(i));
                    }

                    while (citac.Read())
                    {
                        DataRow row = table.NewRow();
                        for (int i = 0; i < fieldCount; i++)
                        {
                            row[i] = citac[i];
                        }
                        table.Rows.Add(row);
                    }

                }
            }
            catch
            {
                table = new DataTable();
            }
            finally
            {
                // Closes and disposes the connection even when reading failed.
                if (conn.State != ConnectionState.Closed)
                    conn.Close();
                conn.Dispose();
            }
            return table;
        }

        /// <summary>
        /// Each row of vrednost holds a parameter name and its value, and the SQL type is taken
        /// from the value's runtime type.
        /// </summary>
        public System.Data.DataSet KreirajDatasetPodaci_ConnectionString(string StoredProcedure, object[,] vrednost)
        {


            DataSet oc = new DataSet();
            // There are two cells per row, so a 5-by-2 array has Length 10 and gives 5 parameters.
            int param = vrednost.Length / 2;
            SqlDataAdapter dataAdp = new SqlDataAdapter();


            SqlConnection conn = new SqlConnection();

            try
            {
                conn.ConnectionString = connectionString;

                using (SqlCommand cmd = new SqlCommand(StoredProcedure, conn))
                {

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = Int32.MaxValue - 1;


                    // Added first, so the procedure's return code has its own return-value
                    // parameter on the command.
                    SqlParameter returnValue = cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int);
                    returnValue.Direction = ParameterDirection.ReturnValue;



                    for (int i = 0; i < param; i++)
                    {
                        // A null value makes the type lookup throw, and that ends as the bare
                        // Exception below.
                        cmd.Parameters.Add(vrednost[i, 0].ToString(),
                            vratiVrednostParametra(vrednost[i, 1])).Value = vrednost[i, 1];
                    }


                   
                        dataAdp.SelectCommand = cmd;
                        // Fill opens the connection itself when it is closed, and closes it again
                        // afterwards.
                        dataAdp.Fill(oc);
                    
                    
                    


                }
            }
            catch
            {
                // Every failure is rethrown as a new Exception with no message and no inner
                // exception; both callers in this code catch it.
                throw new Exception();
            }
            finally
            {
                dataAdp.Dispose();
                conn.Dispose();
            }

            return oc;
        }

        /// <summary>
        /// Maps by exact runtime type. Any type not listed, such as double, falls back to NVarChar,
        /// and a null value throws.
        /// </summary>
        private static SqlDbType vratiVrednostParametra(object o)
        {
            if (o.GetType() == typeof(Int32))
                return SqlDbType.Int;
            if (o.GetType() == typeof(Int64))
                return SqlDbType.BigInt;
            if (o.GetType() == typeof(Int16))
                return SqlDbType.SmallInt;
            if (o.GetType() == typeof(DateTime))
                return SqlDbType.DateTime;
            if (o.GetType() == typeof(string))
                return SqlDbType.NVarChar;
            if (o.GetType() == typeof(bool))
                return SqlDbType.Bit;
            if (o.GetType() == typeof(decimal))
                return SqlDbType.Decimal;
            if (o.GetType() == typeof(System.Data.DataTable))
                return SqlDbType.Structured;
            if (o.GetType() == typeof(System.Guid))
                return SqlDbType.UniqueIdentifier;
            if (o.GetType() == typeof(System.Byte[]))
                return SqlDbType.Image;


            return SqlDbType.NVarChar;
        }


        /// <summary>
        /// Returns the original view when it has at most topX rows; otherwise it returns a new view
        /// over copies of the first topX rows in view order. Example: 10 rows and topX 3 give a
        /// 3-row view, and a negative topX on a non-empty view gives an empty view.
        /// </summary>
        public static System.Data.DataView GetRowsDataViewTopX(DataView full, int topX)
        {
            DataTable dtAll = CreateTableFromDataView(full);
            DataTable dtNew = dtAll.Clone();
            if (dtAll.Rows.Count <= topX)
                return full;

            for (int i = 0; i < topX; i++)
            {
                dtNew.ImportRow(dtAll.Rows[i]);
            }
            return new DataView(dtNew);
        }




        /// <summary>
        /// Copies the view's rows, in view order and therefore following its sort and filter, into
        /// a table with the same schema.
        /// </summary>
        public static DataTable CreateTableFromDataView(DataView xDataView)
        {
            if (xDataView == null)
            {
                throw new ArgumentNullException("DataView", "Objekat DataView nije validan");
            }

            DataTable dtTarget = xDataView.Table.Clone();
            int i = 0;
            string[] colNames = new string[dtTarget.Columns.Count];

            foreach (DataColumn dcTarget in dtTarget.Columns)
            {
                colNames[i++] = dcTarget.ColumnName;
            }

            System.Collections.IEnumerator iEnumerator = xDataView.GetEnumerator();

            while (iEnumerator.MoveNext())
            {
                DataRowView drvSource = (DataRowView)iEnumerator.Current;
                DataRow drNew = dtTarget.NewRow();
                // A failed column copy leaves that column and the remaining columns of the row at
                // their defaults, and the row is still added.
                try
                {
                    foreach (string colName in colNames)
                    {
                        drNew[colName] = drvSource[colName];
                    }
                }
                catch
                {
                }
                dtTarget.Rows.Add(drNew);
            }

            return dtTarget;
        }



    }
}
