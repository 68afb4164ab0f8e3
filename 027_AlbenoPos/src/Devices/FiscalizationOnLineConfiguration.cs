using System;
using System.Collections.Generic;

namespace Albeno.Pos.Devices
{
    // Kept apart from OnLineFiscalize.cs (the Montenegro on-line fiscalization, device layer): Host reads this configuration.
    internal class FiscalizationOnLineConfiguration : IFiscalizationOnLineConfiguration
    {

        internal FiscalizationOnLineConfiguration()
        {
            this.BusinessUnitCode = string.Empty;
            this.OperatorCode = string.Empty;
            this.TcrCode = string.Empty;
            this.PaymentsPos2PU = new Dictionary<int, string>();
        }
        #region IFiscalizationOnLineConfiguration Members

        public string BusinessUnitCode
        {
            get;
            set;
        }

        public string OperatorCode
        {
            get;
            set;
        }

        public string TcrCode
        {
            get;
            set;
        }

        public string PutanjaServisa
        {
            get;
            set;
        }

        public Dictionary<int, string> PaymentsPos2PU
        {
            get;
            set;
        }

        #endregion
    }
}
