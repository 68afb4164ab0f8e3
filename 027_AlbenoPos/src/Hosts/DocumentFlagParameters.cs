/*
 * Read-only holder of flag parameters. The constructor stores the int it is given and sets the
 * three Data strings to empty, and with no setters those strings stay empty for every instance.
 */
namespace Albeno.Pos.Hosts
{
    class DocumentFlagParameters : IDocumentFlagParameters
    {
        private string data1;
        private string data2;
        private string data3;
        private int fk_st_475;

        internal DocumentFlagParameters(int fk_st_475)
        {
            this.data1 = string.Empty;
            this.data2 = string.Empty;
            this.data3 = string.Empty;
            this.fk_st_475 = fk_st_475;
        }

        public string Data1
        {
            get { return this.data1; }
        }

        public string Data2
        {
            get { return this.data2; }
        }

        public string Data3
        {
            get { return this.data3; }
        }

        public int Fk_St_475
        {
            get { return this.fk_st_475; }
        }
    }
}
