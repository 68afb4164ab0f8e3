/*
 * Pairs an X509Certificate2 with BaseResponse's status and error fields.
 */
using System.Security.Cryptography.X509Certificates;

namespace SYVEREL.Common
{
    public class Certificate: BaseResponse
    {
        public X509Certificate2 certificate{ get; set; }
    }
}
