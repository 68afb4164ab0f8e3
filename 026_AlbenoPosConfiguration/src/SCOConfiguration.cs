/*
 * Holds the SCO settings: four integer ports plus a password, a model and a barcode gate-exit
 * format string. Each is a private field behind a plain get/set property. Nothing is validated, so
 * a negative or out-of-range port is stored just as given.
 */
namespace Albeno.Pos.Configuration
{
    class SCOConfiguration : ISCOConfiguration
    {
        /// <summary>
        /// The integer fields start at 0 and the string fields at null until they are set.
        /// </summary>
        private int portScoMain;
        private int portScoCancel;
        private int portScoPosEvents;
        private int portScoCancelPosEvents;
        private string scoPassword;
        private string scoModel;
        private string scoBarCodeGateExitFormat;

        public int PortScoCancelPosEvents
        {
            get { return portScoCancelPosEvents; }
            set { portScoCancelPosEvents = value; }
        }

        public int PortScoPosEvents
        {
            get { return portScoPosEvents; }
            set { portScoPosEvents = value; }
        }

        public int PortScoCancel
        {
            get { return portScoCancel; }
            set { portScoCancel = value; }
        }

        public int PortScoMain
        {
            get { return portScoMain; }
            set { portScoMain = value; }
        }

        public string ScoPassword
        {
            get { return scoPassword; }
            set { scoPassword = value; }
        }

        public string ScoModel
        {
            get { return scoModel; }
            set { scoModel = value; }
        }

        public string ScoBarCodeGateExitFormat
        {
            get { return scoBarCodeGateExitFormat; }
            set { scoBarCodeGateExitFormat = value; }
        }
    }
}
