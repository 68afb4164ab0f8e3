/*
 * Wraps license data, a key and IV pair, and a signature string for one license reply.
 */
using System;
using System.Collections.Generic;

namespace SYVEREL.Common
{
    public class LicenseResponse
    {
        public LicenseData License { get; set; }
        public KeyIV Key { get; set; }
        public string Signature { get; set; }

        public class LicenseData
        {
            /// <summary>
            /// Explicitly starts as null, so a missing map stays null rather than empty.
            /// </summary>
            public Dictionary<string, DateTime> LargeScaleLicense { get; set; } = null;
            public string ProductID { get; set; }
            public string HardwareID { get; set; }
            /// <summary>
            /// Nullable, so a license can come without an expiration date.
            /// </summary>
            public DateTime? LicenseExpirationDate { get; set; }
            public string SerialNumber { get; set; }
            public string ProductVersion { get; set; }
            public string RegistrationKey { get; set; }
            public string PIB { get; set; }

            /// <summary>
            /// Status is a bare int; its values are not defined in this file.
            /// </summary>
            public int Status { get; set; }
            public string UpdateUrl { get; set; }
            public string ProductRevision { get; set; }

        }
        public class KeyIV
        {
            public string Key { get; set; }
            public string IV { get; set; }
        }
    }
}
