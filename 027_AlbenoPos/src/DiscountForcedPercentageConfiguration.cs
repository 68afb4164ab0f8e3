/*
 * Holds one percentage entry: its Pk_Id, the ProcenatPopusta value and the Fk_PopustForsirani
 * reference. All three are set by the constructor and stay writable afterwards.
 */
namespace Albeno.Pos
{
    internal class DiscountForcedPercentageConfiguration 
    {
        public DiscountForcedPercentageConfiguration(int pkid, decimal procenatpopusta, int fk_popustforsirani)
        {
            Pk_Id = pkid;
            ProcenatPopusta = procenatpopusta;
            Fk_PopustForsirani = fk_popustforsirani;
        }

        public int Pk_Id { get; set; }
        public decimal ProcenatPopusta { get; set; }
        public int Fk_PopustForsirani { get; set; }  
    }
}
