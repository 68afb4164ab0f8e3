/*
 * Holds request fields as plain numbers and text; AuthorizationCommand stores Amount and
 * InstallmentAmount here already multiplied by 100 and truncated.
 */
namespace PriteRio
{
    public class ECRCommandHelper
    {
        public int EcrNumber { get; set; }              
        public int EcrTranNo { get; set; } 
        public int AuthorizationType { get; set; } 
        public int Amount { get; set; }
        public int InstallmentNo { get; set; }
        public string AuthorizationCode { get; set; }
        public int ProcessId { get; set; }
        public int InstallmentAmount { get; set; }
    }
}
