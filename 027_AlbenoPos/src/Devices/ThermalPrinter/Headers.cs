namespace Albeno.Pos.Devices.ThermalPrinter
{
    /// <summary>
    /// Up to thirteen shop header lines. Lines 0 to 5 always print centred and must not be null. Lines 6
    /// to 9 print only when not null or empty.
    /// </summary>
    public class Headers
    {
        private string line0;
        private string line1;
        private string line2;
        private string line3;
        private string line4;
        private string line5;
        private string line6;
        private string line7;
        private string line8;
        private string line9;
        private string line10;
        private string line11;
        private string line12;

        public string Line0
        {
            get { return this.line0; }
            set { this.line0 = value; }
        }

        public string Line1
        {
            get { return this.line1; }
            set { this.line1 = value; }
        }

        public string Line2
        {
            get { return this.line2; }
            set { this.line2 = value; }
        }

        public string Line3
        {
            get { return this.line3; }
            set { this.line3 = value; }
        }

        public string Line4
        {
            get { return this.line4; }
            set { this.line4 = value; }
        }

        public string Line5
        {
            get { return this.line5; }
            set { this.line5 = value; }
        }

        public string Line6
        {
            get { return this.line6; }
            set { this.line6 = value; }
        }

        public string Line7
        {
            get { return this.line7; }
            set { this.line7 = value; }
        }

        public string Line8
        {
            get { return this.line8; }
            set { this.line8 = value; }
        }

        public string Line9
        {
            get { return this.line9; }
            set { this.line9 = value; }
        }

        public string Line10
        {
            get { return this.line10; }
            set { this.line10 = value; }
        }

        public string Line11
        {
            get { return this.line11; }
            set { this.line11 = value; }
        }

        public string Line12
        {
            get { return this.line12; }
            set { this.line12 = value; }
        }
    }
}
