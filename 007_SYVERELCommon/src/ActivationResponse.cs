/*
 * Carries an activation reply as three strings: License, Data and Signature.
 */
namespace SYVEREL.Common
{
    public class ActivationResponse
    {
        public string License { get; set; }
        public string Data { get; set; }
        public string Signature { get; set; }
    }
}
