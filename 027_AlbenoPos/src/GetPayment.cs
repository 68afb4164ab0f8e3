/*
 * Searches the table's Sifra column for the given payment code and returns that code when a row
 * matches, or 0 when none does.
 */
using System.Data;


namespace Albeno.Pos
{
    internal class GetPayment
    {
        internal static int ById(DataTable dt,int id)
        {
            foreach (DataRow dr in dt.Rows)
            {
                if ((int)dr["Sifra"] == id)
                    return id;
            }
            return 0;
        }
    }
}
