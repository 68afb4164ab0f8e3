using System;
using System.Data;

namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// Helper (utility) class for Ep Agent
    /// </summary>
    public class EpAgentHelperUtil
    {
        /// <summary>
        /// Generates sub table with selected datatypes
        /// </summary>
        /// <returns>A modified sub table with selected datatypes</returns>
        public static DataTable SqlDataTableGenerator()
        {
            // Builds an empty 80-column table: 10 int, 10 bigint, 10 datetime, 20 nvarchar, 5
            // varbinary, 20 numeric and 5 time columns. Columns are added in that order, so the
            // position of each column is fixed by the order of the loops.
            DataTable tabela_1 = null;
            string NazivTabelaOdgovora = "tabela_1" /* ime može biti proizvoljno */;
            tabela_1 = new DataTable(NazivTabelaOdgovora);
            for (int n = 0; n < 10; n++)
            {
                tabela_1.Columns.Add(new DataColumn("t1_int_" + n /* ime može biti proizvoljno */, typeof(int)));
            }

            for (int n = 0; n < 10; n++)
            {
                tabela_1.Columns.Add(new DataColumn("t1_bigint_" + n /* ime može biti proizvoljno */, typeof(Int64)));
            }

            
            for (int n = 0; n < 10; n++)
            {
                DataColumn t1_datetime = new DataColumn("t1_datetime" + n /* ime može biti proizvoljno */, typeof(DateTime));
                // Each date column gets its mode set before it is added to the table.
                t1_datetime.DateTimeMode = DataSetDateTime.Unspecified;
                tabela_1.Columns.Add(t1_datetime);
            }

            for (int n = 0; n < 20; n++)
            {
                tabela_1.Columns.Add(new DataColumn("t1_nvarchar" + n /* ime može biti proizvoljno */, typeof(string)));
            }
            for (int n = 0; n < 5; n++)
            {
                tabela_1.Columns.Add(new DataColumn("t1_varbinary" + n /* ime može biti proizvoljno */, typeof(Byte[])));
            }

            for (int n = 0; n < 20; n++)
            {
                tabela_1.Columns.Add(new DataColumn("t1_numeric" + n /* ime može biti proizvoljno */, typeof(decimal)));
            }
            for (int n = 0; n < 5; n++)
            {
                tabela_1.Columns.Add(new DataColumn("t1_time" + n /* ime može biti proizvoljno */, typeof(TimeSpan)));
            }


            // Akceptujemo promene u tabeli
            tabela_1.AcceptChanges();

            // The table has no rows, and AcceptChanges leaves it with no pending changes.
            return tabela_1;
        }
    }
}
