/*
 * Plain settings holder with no defaults. TimeOutMillisec starts at 0, which HttpClient rejects as
 * a timeout, so it must be set before any request, and so must PrimaryUrl.
 */
namespace ProfitAppAPIv2
{
    public class ProfitAppConfiguration: IProfitAppConfiguration
    {
        public string PrimaryUrl
        {
            get;
            set;
           
        }

        public int TimeOutMillisec
        {
            get;set;
        
        }
        public string UserName
        {
            get;set;
            
        }

        public string PassWord
        {
            get; set;
     
        }


        public ProfitAppConfiguration() {
        }
    }


}
