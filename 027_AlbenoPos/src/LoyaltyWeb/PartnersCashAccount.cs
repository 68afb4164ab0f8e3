/*
 * Builds the partner header block for a cash-account slip as a two-column table, together with the
 * slip's receipt and till numbers. For a real partner the rows come from a stored procedure. With
 * no partner, or when that call throws, a local template of labelled blank lines is used instead.
 * VReceiptGeneratorNonFiscal reads the table through GETDATA and prints its rows grouped by the
 * flagGroup value.
 */
using System;
using System.Data;

using Albeno.Pos.Hosts;

namespace Albeno.Pos.LoyaltyWeb
{
    class PartnersCashAccount
    {
        /// <summary>
        /// Only assigned here; the rest of the class works from the values passed into each method.
        /// </summary>
        private Host host;
        private DataTable dt;

        internal PartnersCashAccount(Host host, Int32 fk_partner, string name, string pib)
        {
            this.host = host;
            // Uses the point's receipt counter minus one, so a counter of 125 shows as "124".
            BrojRacuna = (host.User.Point.Receipt - 1).ToString();
            BrojKase = host.PosNumber.ToString();
            // A partner key of 0 means there is no partner. The template then gets a 30-underscore
            // name line and a 26-underscore tax-number blank, and the database is not queried.
            if (fk_partner == 0)
            {
                dt = DefaultData(new string('_', 30), new string('_', 26));
                return;
            }
            dt = GetData(host, fk_partner, name, pib);
        }

        /// <summary>
        /// Asks the stored procedure for the header rows and passes a fiscal width of 30. The first
        /// table of the returned set becomes the result.
        /// </summary>
        private DataTable GetData(Host host, Int32 fk_partner, string name, string pib)
        {
            DataTable dt;
            try
            {
                using (var returnedData = Sql.KreirajDatasetErrorInfoPodaci(
                    "sp_GetZaglavljeGotovinskiRacunSlip",
                    new Object[,] 
                    {
                          {"@sifra_preduzeca", host.User.Point.Sector.Unit.Ptr},
                          {"@jezik_id", host.User.Point.Sector.Unit.Lang},
                          {"@fk_Partner", fk_partner},
                          {"@fk_orgJed", host.User.Point.Sector.Ptr},
                          {"@fiscalWidth", 30}
                    },
                    false,
                    "hubie"))
                {
                    dt = returnedData.Tables[0];
                }
            }
            catch
            {
               // Any failure, whatever its kind, falls back to the template with the caller's name
               // and tax number filled in, so the constructor always ends with a table.
               dt = DefaultData(name, pib); 
            }
            return dt;
        }

        /// <summary>
        /// Produces the fallback table. It has a text column "podatak" and a short "flagGroup"
        /// column, and the string group values are converted to that type. Group 1 is the seller
        /// block, 2 the buyer block, 3 the receipt reference and signature, and 4 the place and
        /// date. Each "label:" row is padded with underscores to 30 characters, for example "mbr:"
        /// is 4 characters plus 26 underscores.
        /// </summary>
        private DataTable DefaultData(string name, string pib)
        {
            var dt = new DataTable();
            dt.Columns.Add("podatak");
            dt.Columns.Add("flagGroup", typeof(short));
            DataRow newRow;

            // Z1
            newRow = dt.NewRow();
            newRow[0] = name;
            newRow[1] = "1";
            dt.Rows.Add(newRow);

            newRow = dt.NewRow();
            newRow[0] = "pib:" + pib;
            newRow[1] = "1";
            dt.Rows.Add(newRow);

            newRow = dt.NewRow();
            newRow[0] = "mbr:" + new string('_', 26);
            newRow[1] = "1";
            dt.Rows.Add(newRow);


            newRow = dt.NewRow();
            newRow[0] = "adresa:" + new string('_', 23);
            newRow[1] = "1";
            dt.Rows.Add(newRow);

            newRow = dt.NewRow();
            newRow[0] = "mesto:" + new string('_', 24);
            newRow[1] = "1";
            dt.Rows.Add(newRow);

            newRow = dt.NewRow();
            newRow[0] = "objekat:" + new string('_', 22);
            newRow[1] = "1";
            dt.Rows.Add(newRow);
            // Z1End

            // Z2

            newRow = dt.NewRow();
            newRow[0] = "kupac:" + new string('_', 24);
            newRow[1] = "2";
            dt.Rows.Add(newRow);

            newRow = dt.NewRow();
            newRow[0] = "adresa:" + new string('_', 23);
            newRow[1] = "2";
            dt.Rows.Add(newRow);

            newRow = dt.NewRow();
            newRow[0] = "mesto:" + new string('_', 24);
            newRow[1] = "2";
            dt.Rows.Add(newRow);

            newRow = dt.NewRow();
            newRow[0] = "pib:" + new string('_', 26);
            newRow[1] = "2";
            dt.Rows.Add(newRow);

            newRow = dt.NewRow();
            newRow[0] = "mbr:" + new string('_', 26);
            newRow[1] = "2";
            dt.Rows.Add(newRow);
            // Z2End

            // Z3

            newRow = dt.NewRow();
            // The label is 15 characters, so 15 underscores bring this line to 30 as well.
            newRow[0] = "Po isečku broj:" + new string('_', 15);
            newRow[1] = "3";
            dt.Rows.Add(newRow);

            newRow = dt.NewRow();
            newRow[0] = new string('_',30);
            newRow[1] = "3";
            dt.Rows.Add(newRow);

            newRow = dt.NewRow();
            newRow[0] = "robu primio (potpis kupca)";
            newRow[1] = "3";
            dt.Rows.Add(newRow);
            // Z3End

            // Z4
            newRow = dt.NewRow();
            newRow[0] = "mesto i datum prometa dobara:";
            newRow[1] = "4";
            dt.Rows.Add(newRow);

            newRow = dt.NewRow();
            newRow[0] = new String('_', 30);
            newRow[1] = "4";
            dt.Rows.Add(newRow);

            newRow = dt.NewRow();
            // The timestamp is taken when the template is built, not when the slip is printed.
            newRow[0] = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            newRow[1] = "4";
            dt.Rows.Add(newRow);
            // Z4End


            return dt;
        }
            
        /// <summary>
        /// Set once in the constructor and read by the slip generator for the "račun broj" and
        /// "kasa" lines.
        /// </summary>
        internal String BrojRacuna{ get; private set; }
        internal String BrojKase{ get; private set; }
        /// <summary>
        /// Returns the same table instance that was built in the constructor.
        /// </summary>
        internal DataTable GETDATA { get { return dt; } }
        

    }
}
