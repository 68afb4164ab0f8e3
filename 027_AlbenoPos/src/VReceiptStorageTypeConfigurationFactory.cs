using System;
using VR_API.ENUM;

namespace Albeno.Pos
{
    /// <summary>
    /// Procever parametra u Hubie.dbo.b_Org_jedinica za parmetar 6892
    /// </summary>
    internal class VReceiptStorageTypeConfigurationFactory
    {
        /// <summary>
        /// Ova brojka oznacava u tabeli parametara total promet, a na osnovu ove vrednosti
        /// se zna kolko dana unazad je prihvatljivo za Hubie.dbo.procDeleteRecordsEAV
        /// </summary>
        private const int FK_ST_DELETE_RECORDS = 6892; //Prodajna - važnost zapisa [dani]

        private int idSector;


        /// <summary>
        /// Sector ids of zero or less give None without querying the database.
        /// </summary>
        internal VReceiptStorageType Create(int idSector)
        {
            this.idSector = idSector;

            if(this.idSector <= 0)
            {
                return VReceiptStorageType.None;
            }
            else
            {
                return ConfigurationParameter();
            }
        }


        private VReceiptStorageType ConfigurationParameter()
        {
            // The id and parameter are ints, so the formatted query holds only numbers.
            string fn = string.Format("select hubie.[dbo].[fn_GetOrgJedinicaPodatak] (1, {0}, {1})", idSector, FK_ST_DELETE_RECORDS);
            try
            {
                Object o = Albeno.Pos.Hosts.Sql.VratiPodatakExecuteText(fn);
                string promet;
                promet = o.ToString();

                // int.Parse throws on a non-numeric value, which lands in the catch and gives
                // SaveToLocalDB.
                int retVal = 0;
                if (!string.IsNullOrEmpty(promet.Trim()))
                {
                    retVal = int.Parse(promet);
                }

                // An empty value or "1" gives SaveToLocalDB, "2" SaveToDB, "3" SaveAsFile, "4" and
                // "5" the SuperCard validator's own sending (ForResponceFormat, WhenResponceFormatEmpty),
                // anything else None.
                if (promet == "1" || string.IsNullOrEmpty(promet.Trim()))
                {
                    return VReceiptStorageType.SaveToLocalDB;
                }
                else if (promet == "2")
                {
                    return VReceiptStorageType.SaveToDB;
                }
                else if (promet == "3")
                {
                    return VReceiptStorageType.SaveAsFile;
                }
                else if (promet == "4")
                {
                    return VReceiptStorageType.ForResponceFormat;
                }
                else if (promet == "5")
                {
                    return VReceiptStorageType.WhenResponceFormatEmpty;
                }
                else
                {
                    return VReceiptStorageType.None;
                }

            }
            catch (Exception)
            {
                return VReceiptStorageType.SaveToLocalDB;
            }
        }//ConfigurationParameter
    }
}
