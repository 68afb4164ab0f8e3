/*
 * Default scale settings: two digits and three patterns for thirteen-digit codes with fixed
 * prefixes.
 */
namespace Albeno.Pos.Hosts
{
    internal class Scales
    {
        public int Digits = 2;
        public string Regular = "^2[34][0-9]{11}$";
        public string RegularKpos = "^28[0-9]{11}$";
        public string RegularSpecial = "^2[67][0-9]{11}$";
    }
}
