/*
 * Supplies the gift collection stored procedure name and its three parameter definitions. Each
 * property creates a new SqlParameter on every read, so a Value set by one caller never carries
 * over to the next.
 */
using System.Data;
using System.Data.SqlClient;

namespace Albeno.Pos.Hosts
{
    sealed class DepositOnSpecialsInsertParameter
    {
        internal string PosInsertDnevniRacunFinTransakcijaKolekcijaGift
        { get { return "sp_posInsertDnevniRacunFinTransakcija_KolekcijaGift"; } }

        internal SqlParameter SifraPreduzeca
        { get { return new SqlParameter("@sifra_preduzeca", SqlDbType.Int);} }

        internal SqlParameter FkPrijavarada
        { get { return new SqlParameter("@fk_prijavarada", SqlDbType.BigInt); } }

        internal SqlParameter DatumVreme
        { get { return new SqlParameter("@DatumVreme", SqlDbType.DateTime); } }
    }
}
