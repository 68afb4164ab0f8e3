/*
 * Holds an activation request as two string fields, with a nested type pairing a Key and IV
 * string.
 */
namespace SYVEREL.Common
{
    public class ActivationRequest
    {
        public string Request { get; set; }
        public string Data { get; set; }

        public class KeyValue
        {
            public string Key { get; set; }
            public string IV { get; set; }
        }
    }
}
