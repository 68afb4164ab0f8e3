/*
 * Holds a V3 function request's inputs and result fields; ECR2POSMessage_31V3.create copies three
 * of them.
 */
using System;

namespace ECR
{
    public class FunctionParamV3
    {
        public String identifier;
        public String functionNumber;
        public String maintenancePassword;
        public String additionalInformation;
        public String status;
        public String responseMessage;

        public FunctionParamV3()
        {

        }

    }
}
