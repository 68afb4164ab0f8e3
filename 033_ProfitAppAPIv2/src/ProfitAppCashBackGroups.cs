/*
 * One cashback group entry. Its property names are used directly as the JSON keys group_name and
 * amount.
 */
namespace ProfitAppAPIv2
{
    public class ProfitAppCashBackGroups
    {

        public string group_name { get; set; }
        public string amount { get; set; }
       
    }


}
