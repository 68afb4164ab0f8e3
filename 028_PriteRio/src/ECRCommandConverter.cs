/*
 * Turns an ECRCommandHelper into the library's ECRCommand by passing its eight fields by position,
 * so the argument order must match the constructor's order.
 */
using PosEcrDll;

namespace PriteRio
{
    public class ECRCommandConverter
    {

        public ECRCommand Convert(ECRCommandHelper helper)
        {
            return new ECRCommand(helper.EcrNumber, helper.EcrTranNo, helper.AuthorizationType, helper.Amount, helper.InstallmentNo, helper.AuthorizationCode, helper.ProcessId, helper.InstallmentAmount);
        }
    
    }
}
